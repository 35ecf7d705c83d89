using System;

namespace SolbeNex.Exchange.WebDav
{
   /// <summary>
   /// Fags specifing some default properties that should be automatically loaded.
   /// </summary>
   [
      Flags()
   ]
   public enum DefaultProperties
   {
      /// <summary>
      /// Specifies whether to load basic folder information, such as unread item count, number of contained
      /// items, and other basic folder properties.
      /// </summary>
      FolderInformation = 1,

      /// <summary>
      /// Specifies whether to load basic security properties about folders, such as whether the current user 
      /// has administrative rights and whether read-only rights are assigned to the current user on the folder.
      /// </summary>
      SecurityInformation = 2,
   }
}

/*
 * Flag byte for a Windows Address Book entry: the low four bits hold an object type, bits 4–6 an
 * email index, and the top bit an Outlook flag.
 */
using System;

namespace SolbeNex.Exchange.WebDav
{
   #region VersionFlag

   [
      Flags()
   ]
   enum WindowsAddressBookEntryType : byte
   {
      None = 0x00,
      WabMember = 0x02,
      ContactPerson = 0x03,
      ContactDL = 0x04,
      DirectoryPerson = 0x05,
      DirectoryDL = 0x06,
      ObjectTypeMask = 0x0F,

      NoEmailIndex = 0x30,
      EmailIndex1 = 0x40,
      EmailIndex2 = 0x50,
      EmailIndex3 = 0x60,
      EmailIndexMask = 0x70,

      Outlook = 0x1 << 7,
   }
   #endregion
}

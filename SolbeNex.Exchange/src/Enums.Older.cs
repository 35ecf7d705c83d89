namespace SolbeNex.Exchange
{
   /// <summary>
   /// Determines wheater to use ssl secured protocol when connecting to the server.
   /// </summary>
   public enum ConnectionProtocol
   {
      /// <summary>
      /// Use HTTP when connecting to the Exchange server
      /// </summary>
      Default,
      /// <summary>
      /// Use HTTPS when connecting to the Exchange server
      /// </summary> 
      Secure,
   }

   /// <summary>
   /// Specifies how to proceed when creating a copy at the destination if an item already exists with the specified name.
   /// </summary>
   public enum CopyOption
   {
      /// <summary>
      /// Specifies that no special action should be taken.
      /// </summary>
      None,
      /// <summary>
      /// Specifies that the item should be overwrite by the new copy specified.
      /// </summary>
      Overwrite,
      /// <summary>
      /// Specifies that the new copy specified should be renamed.
      /// </summary>
      AllowRename,
   }

   public enum PhysicalAddressIndex
   {
      None,
      Business,
      Home,
      Other,
   }

   public enum FreeBusyType
   {
      /// <summary>
      /// Indicates the person is free.
      /// </summary>
      Free = 0,

      /// <summary>
      /// Indicates the person has put a tentative meeting on their calendar.
      /// </summary>
      Tentative = 1,

      /// <summary>
      /// Indicates the person is busy with some other work.
      /// </summary>
      Busy = 2,

      /// <summary>
      /// Indicates the person is out of the office.
      /// </summary>
      OutOfOffice = 3,

      /// <summary>
      /// Indicates that the person was unable to publish free/busy information.
      /// </summary>
      NoData = 4,
   }
}

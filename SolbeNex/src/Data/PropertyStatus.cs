namespace SolbeNex.Data
{
   /// <summary>
   /// Provides information about the error which occured while retrieving properties.
   /// </summary>
   public enum PropertyStatus
   {
      /// <summary>Indicates an empty status.</summary>
      None = 0,
      /// <summary>Indicates that the property was successfully retrieved.</summary>
      Ok = 1,
      /// <summary>Indicates that the property was found; the same status as <see cref="Ok"/>.</summary>
      Found = Ok,
      /// <summary>Indicates that the requested resource couldn't be found.</summary>
      NotFound = 2,
      /// <summary>Indicates that the user doesn't have access to the resource.</summary>
      NotAuthorized = 3,
      /// <summary>Indicates an unknown error, which will not be further explained.</summary>
      Unknown = -1,
   }
}

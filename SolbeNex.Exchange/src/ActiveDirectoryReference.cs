/*
 * Resolves a directory entry from an entry ID that holds a legacy Exchange distinguished name. The
 * constructor reads that name from the rest of a binary stream. ResolveInternal searches the
 * directory for an exact match as a nested operation, then yields the first match as a User,
 * Contact or Group, or null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolbeNex.Exchange.WebDav;
using SolbeNex.Threading;
using SolbeNex.DirectoryServices;
using System.IO;

namespace SolbeNex.Exchange
{
   internal class ActiveDirectoryReference : EntryIdReference
   {
      private string _LegacyExchangeDN;

      protected override IEnumerable<OperationAction> ResolveInternal(Connection connection)
      {
         PrincipalResolver resolver = new PrincipalResolver(string.Empty, connection.ActiveDirectoryConnection);
         // Builds a filter such as "legacyExchangeDN=" followed by the stored name, matched
         // exactly.
         resolver.Filter = string.Format("{0}={1}", "legacyExchangeDN", _LegacyExchangeDN);
         resolver.FilterType = FilterType.EqualsExactly;
         resolver.ResolveTypes = ResolveTypes.UsersContactsAndGroups;
         resolver.PropertiesToLoad.Add("homeMDB");
         resolver.PropertiesToLoad.Add("proxyAddresses");
         resolver.SearchMode = SolbeNex.DirectoryServices.SearchMode.CurrentNode;

         // SearchResult is read only after this nested find has been yielded, so the search must
         // run first.
         yield return new NestedOperation(resolver.GetFindOperation(), false);

         if (resolver.SearchResult.Count == 0)
         {
            yield return new OperationResult<IAddressListEntry>(null);
            yield break;
         }

         // Only the first match is used, and any later matches are ignored.
         var entry = resolver.SearchResult[0];
         if (entry is ActiveDirectoryUser)
         {
            yield return (new OperationResult<IAddressListEntry>(
                     new User((ActiveDirectoryUser)entry, connection)));
         }
         else if (entry is ActiveDirectoryContact)
         {
            yield return (new OperationResult<IAddressListEntry>(
                     new Contact((ActiveDirectoryContact)entry)));
         }
         else
         {
            // Any entry that is neither a user nor a contact is cast to a group, and this cast
            // throws if the entry is some other type.
            yield return (new OperationResult<IAddressListEntry>(
                     new Group((ActiveDirectoryGroup)entry)));
         }
      }

      /// <summary>
      /// Decodes every byte from the reader's current position to the end of the stream as ASCII.
      /// </summary>
      public ActiveDirectoryReference(BinaryReader reader)
      {
      // Two 32-bit values, 8 bytes in all, are read and discarded before the name.
      reader.ReadUInt32();
      reader.ReadUInt32();

      // Rest of the ID is the zero-terminated X500 name
      string value = Encoding.ASCII.GetString(
               reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
      // Cut zero termination if existing
      _LegacyExchangeDN = value.EndsWith("\0") ? value.Substring(0, value.Length - 1) : value;
      }

   }
}

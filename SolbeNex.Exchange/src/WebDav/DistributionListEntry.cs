/*
 * Pairs an address-list reference with the entry it resolves to; the entry stays null until it is
 * passed to the constructor or filled in by running the resolve operation, which asks the
 * reference to resolve itself over the given connection.
 */
using SolbeNex.Exchange.Security;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.ComponentModel;
using SolbeNex.Data;

namespace SolbeNex.Exchange.WebDav
{
    internal class DistributionListEntry : IEquatable<IAddressListEntry>
    {
        private readonly EntryIdReference _Reference;
        private IAddressListEntry _Entry;

        public DistributionListEntry()
        { }


        public DistributionListEntry(EntryIdReference reference)
        { 
            this._Reference = reference;
        }


        public DistributionListEntry(EntryIdReference reference, IAddressListEntry entry)
        {
            this._Entry = entry;
            this._Reference = reference;
        }


        public IAddressListEntry Entry
        {
            get { return _Entry; }
        }


        public EntryIdReference Reference
        {
            get { return this._Reference; }
        }


        /// <summary>
        /// Returns false while the entry is unresolved, otherwise defers to the entry's own
        /// equality.
        /// </summary>
        public bool Equals(IAddressListEntry other)
        {
            return this._Entry != null && this._Entry.Equals(other);
        }


        public AsyncOperation GetResolveOperation(Connection connection)
        {
            return new AsyncOperation(ResolveInternal(connection));
        }


        /// <summary>
        /// Because this is an iterator, Reference is first read when the operation runs; the entry
        /// is stored only after the nested resolve completes.
        /// </summary>
        private IEnumerable<OperationAction> ResolveInternal(Connection connection)
        {
            AsyncOperation<IAddressListEntry> operation = this.Reference.GetResolveOperation(connection);
            yield return new NestedOperation(operation);
            this._Entry = operation.Result;
        }

    }

}

/*
 * Small shared contracts: a read-only entry with name, type and source, an internal entry that
 * binds to an Item, saves, deletes and reports its key, and a list also indexable by key.
 */
namespace SolbeNex.Exchange
{
    public interface IAddressListEntry
    {
        string Name { get; }
        AddressListEntryType Type { get; }
        AddressListEntrySource Source { get; }
    }

    internal interface ICollectionEntry<T>
    {
        void SetItem(Item item);
        void Save();
        void Delete();

        T GetKey();
    }

    public interface IKeyedCollection<TKey, TValue>
        : System.Collections.Generic.IList<TValue>
    {
        new TValue this[TKey index]
        {
            get;
        }
    }
}

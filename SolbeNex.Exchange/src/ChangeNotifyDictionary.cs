/*
 * Keyed collection whose entries are bound to an owning Item. Inserting or replacing an entry
 * calls its SetItem with the owner, removing or clearing calls its Delete, and Save asks every
 * entry to save itself. Keys come from each entry's GetKey.
 */
namespace SolbeNex.Exchange
{
    using System.Collections.ObjectModel;

    using SolbeNex.Exchange.WebDav;

    internal class ChangeNotifyDictionary<TKey, TValue> : KeyedCollection<TKey, TValue>, IKeyedCollection<TKey, TValue> where TValue : ICollectionEntry<TKey>
    {
        /// <summary>
        /// Owner handed to entries as they are inserted or replaced; setting it later does not
        /// rebind entries already present.
        /// </summary>
        Item _Item;

        public Item Item
        {
            get { return _Item; }
            set { _Item = value; }
        }

        protected override TKey GetKeyForItem(TValue item)
        {
            return item.GetKey();
        }

        public void Save()
        {
            foreach (TValue e in Items)
            {
                e.Save();
            }
        }

        protected override void ClearItems()
        {
            foreach (TValue e in Items)
            {
                e.Delete();
            }
            // Entries are deleted before the base list is emptied, because the loop reads them
            // from Items.
            base.ClearItems();
        }

        protected override void InsertItem(int index, TValue item)
        {
            item.SetItem(_Item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, TValue item)
        {
            item.SetItem(_Item);
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            Items[index].Delete();
            base.RemoveItem(index);
        }

        public ChangeNotifyDictionary(Item item)
        {
            _Item = item;
        }

        TValue IKeyedCollection<TKey, TValue>.this[TKey index]
        {
            get { return this[index]; }
        }
    }
}

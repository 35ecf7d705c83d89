/*
 * A list that remembers whether it was changed since it was created or since ResetChanged was
 * last called: every insert, replace, remove and clear sets HasChanged.
 */
namespace SolbeNex.Exchange
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public class ChangeNotifyCollection<T> : Collection<T>
    {
        /// <summary>
        /// Starts false in every new instance. Only the four overrides below set it, and only
        /// ResetChanged clears it.
        /// </summary>
        bool _HasChanged;

        public bool HasChanged
        {
            get { return _HasChanged; }
        }

        public void ResetChanged()
        {
            _HasChanged = false;
        }

        /// <summary>
        /// Goes through Add for each item, so each one sets the flag via InsertItem. An empty
        /// sequence leaves the flag unchanged, and a null sequence throws.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                Add(item);
            }
        }

        /// <summary>
        /// The array is a separate copy sized to Count, so editing it never touches the collection.
        /// </summary>
        public T[] ToArray()
        {
            T[] result = new T[Count];
            CopyTo(result, 0);
            return result;
        }

        protected override void InsertItem(int index, T item)
        {
            // The flag is set after the base call, so if the base throws on a bad index,
            // HasChanged keeps its old value.
            base.InsertItem(index, item);
            _HasChanged = true;
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            _HasChanged = true;
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            _HasChanged = true;
        }

        protected override void ClearItems()
        {
            // Sets the flag even when the collection was already empty.
            base.ClearItems();
            _HasChanged = true;
        }
    }
}

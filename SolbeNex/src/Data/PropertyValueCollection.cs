/*
 * Holds the values of one Property and marks it changed on every edit: each insert, removal,
 * replacement or clear first lets Collection<T> apply the edit, then calls SetChanged on that
 * property.
 */
namespace SolbeNex.Data {
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Allows also to add range of items
    /// </summary>
    /// <typeparam name="T">Item type</typeparam>
    internal class PropertyValueCollection<T> : Collection<T> {
        private Property _Property;
        
        public PropertyValueCollection(Property property) {
            _Property = property;
        }
        
        /// <summary>
        /// Adds items one at a time through Add, so three values give three SetChanged calls and an
        /// empty sequence gives none.
        /// </summary>
        public void AddRange(IEnumerable<T> values) {
            foreach (T value  in values) {
                this.Add(value);
            }
        }
        
        protected override void InsertItem(int index, T item) {
            // The base call comes first, so an invalid index throws before the property is marked
            // changed.
            base.InsertItem(index, item);
            _Property.SetChanged();
        }
        
        protected override void RemoveItem(int index) {
            base.RemoveItem(index);
            _Property.SetChanged();
        }
        
        protected override void ClearItems() {
            base.ClearItems();
            _Property.SetChanged();
        }
        
        protected override void SetItem(int index, T item) {
            base.SetItem(index, item);
            _Property.SetChanged();
        }
    }
}

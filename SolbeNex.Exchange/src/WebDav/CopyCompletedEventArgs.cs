/*
 * Result of a copy, built from an error, from the copied item, or from a cancelled flag. The
 * copied-item form reports no error and not cancelled, and the user state is always null.
 */
namespace SolbeNex.Exchange.WebDav
{
    using System;
    using System.ComponentModel;

    public class CopyCompletedEventArgs : AsyncCompletedEventArgs
    {
        ItemBase _NewItem;

        public ItemBase NewItem
        {
            get { return this._NewItem; }
        }

        public CopyCompletedEventArgs(Exception exception) : base(exception, false, null) { }

        public CopyCompletedEventArgs(ItemBase newItem) : this(false)
        {
            _NewItem = newItem;
        }

        public CopyCompletedEventArgs(bool cancelled) : base(null, cancelled, null) { }
    }
}

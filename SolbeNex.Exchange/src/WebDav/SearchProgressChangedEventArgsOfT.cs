/*
 * Event data for one batch of search results. It holds the result range and a read-only snapshot
 * of the items, and its inherited Cancel flag lets a handler ask the search to stop.
 */
namespace SolbeNex.Exchange.WebDav
{
    using System.Collections.Generic;
    using System.ComponentModel;

    public class SearchProgressChangedEventArgs<ItemType> : CancelEventArgs where ItemType : Item
    {
        IList<ItemType> _Items;
        Range _Range;

        public Range Range { get { return this._Range; } }

        public IList<ItemType> Items { get { return _Items; } }

        public SearchProgressChangedEventArgs(Range range, IEnumerable<ItemType> items)
        {
            // The items are copied into a new list before being wrapped read-only, so later
            // changes to the source sequence do not show here.
            this._Items = new List<ItemType>(items).AsReadOnly();
            this._Range = range;
        }
    }

}

/*
 * Mutable holder for one page of search results and the range it covers; the non-generic form
 * fixes the item type to the raw SimpleItem that the base search produces.
 */
namespace SolbeNex.Exchange.WebDav
{
    using System.Collections.Generic;

    public class SearchProgress<ItemType>
    {
        IList<ItemType> _Items;
        Range _Range;

        public Range Range
        {
            get { return this._Range; }
            set { this._Range = value; }
        }

        public IList<ItemType> Items
        {
            get
            {
                return _Items;
            }
            set
            {
                _Items = value;
            }
        }
    }

    public class SearchProgress : SearchProgress<SimpleItem>
    {
    }
}

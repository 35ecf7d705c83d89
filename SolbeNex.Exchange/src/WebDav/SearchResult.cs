namespace SolbeNex.Exchange.WebDav
{
    using System.Collections.Generic;

    /// <summary>
    /// One page of a SEARCH: the items found and the total number of matches, if the server told it.
    /// </summary>
    public class SearchResult
    {
        private readonly IList<SimpleItem> _Items;
        private readonly int? _TotalItems;

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchResult"/> class.
        /// </summary>
        /// <param name="items">The items of the page.</param>
        /// <param name="totalItems">The total number of matches, or null.</param>
        public SearchResult(IList<SimpleItem> items, int? totalItems)
        {
            _Items = items;
            _TotalItems = totalItems;
        }

        /// <summary>
        /// Gets the items of the page.
        /// </summary>
        public IList<SimpleItem> Items
        {
            get { return _Items; }
        }

        /// <summary>
        /// Gets the total number of matches, or null if the server did not report it.
        /// </summary>
        public int? TotalItems
        {
            get { return _TotalItems; }
        }
    }
}

/*
 * Runs a search and keeps the raw SimpleItems it returns, e.g. the subfolders of a folder.
 */
namespace SolbeNex.Exchange.WebDav
{
    using System;
    using System.Collections.Generic;

    using SolbeNex.Data;

    public class SimpleSearcher : SearcherBase
    {
        private readonly List<SimpleItem> _SearchResult = new List<SimpleItem>();

        public SimpleSearcher(Uri searchRoot, Connection connection, params IPropertyDefinition[] propertiesToLoad)
            : base(searchRoot, connection, propertiesToLoad)
        {
        }

        /// <summary>
        /// Gets the items found since the current search started.
        /// </summary>
        public IEnumerable<SimpleItem> SearchResult
        {
            get { return _SearchResult.AsReadOnly(); }
        }

        protected override void ProcessPartialResult(IList<SimpleItem> items)
        {
            _SearchResult.AddRange(items);
        }

        protected override void PrepareNewSearch()
        {
            base.PrepareNewSearch();
            _SearchResult.Clear();
        }
    }
}

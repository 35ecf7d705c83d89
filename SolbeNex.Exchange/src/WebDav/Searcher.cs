/*
 * Runs a search and turns each raw SimpleItem it returns into a typed item through Item.Create,
 * which picks the registered item class from the item's message class. The item classes added
 * with AddItemClass contribute their schema properties to the properties loaded by the search.
 * Partial results passed to ProcessPartialResult accumulate in SearchResult until a new search
 * starts.
 */
namespace SolbeNex.Exchange.WebDav
{
    using System;
    using System.Collections.Generic;

    using SolbeNex.Data;
    using SolbeNex.Exchange.EntityInterfaces;

    public class Searcher : SearcherBase, ISearcher
    {
        private List<Item> _SearchResult;

        public IList<Item> SearchResult
        {
            // AsReadOnly wraps the live list rather than copying it, so a caller holding this view
            // sees later additions.
            get { return _SearchResult.AsReadOnly(); }
        }

        IList<IItem> ISearcher.SearchResult
        {
            get { return _SearchResult.ConvertAll<IItem>(item => item); }
        }

        string ISearcher.Id
        {
            get { return Address.ToString(); }
        }

        protected override void ProcessPartialResult(IList<SimpleItem> items)
        {
            Item item;
            foreach (SimpleItem currentItem in items)
            {

                item = Item.Create(currentItem);

                _SearchResult.Add(item);
            }
        }

        protected override void PrepareNewSearch()
        {
            // Each new search starts with an empty result list, discarding the results of an earlier run.
            base.PrepareNewSearch();
            _SearchResult.Clear();
        }

        public void AddItemClass<ItemType>() where ItemType : Item
        {
            AddItemClass(typeof(ItemType));
        }

        public void AddItemClass(Type itemType)
        {
            // The properties of every added item class are loaded, each only once, so the items
            // built from the results have the fields their class reads.
            foreach (IPropertyDefinition fieldValue in SchemaHelper.GetSchema(itemType))
            {
                if (!InternalPropertiesToLoad.Contains(fieldValue))
                {
                    InternalPropertiesToLoad.Add(fieldValue);
                }
            }
        }

        public Searcher(string searchRoot, Connection connection, params IPropertyDefinition[] propertiesToLoad) : base(searchRoot, connection, propertiesToLoad)
        {
            _SearchResult = new List<Item>();
        }

        public Searcher(Uri searchRoot, Connection connection, params IPropertyDefinition[] propertiesToLoad) : base(searchRoot, connection, propertiesToLoad)
        {
            _SearchResult = new List<Item>();
        }
    }

}

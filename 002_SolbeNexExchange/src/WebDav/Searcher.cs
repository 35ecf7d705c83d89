/*
 * Runs a search and turns each raw SimpleItem it returns into a typed item by creating a new
 * ItemType and setting its BaseItem. The base search operation is wrapped in a typed operation
 * whose iterator resets the result list, fills the list of properties to load from the item type's
 * schema attributes when none were given, and relays the base operation's progress as
 * ProgressChanged events. Partial results passed to ProcessPartialResult accumulate in
 * SearchResult.
 */
namespace SolbeNex.Exchange.WebDav
{
    using System;
    using System.Collections.Generic;

    using SolbeNex.Threading;

    public class Searcher<ItemType> : SearcherBase where ItemType : Item, new()
    {
        /// <summary>
        /// Backing delegate for ProgressChanged; the synchronized add and remove accessors lock
        /// this instance while handlers are attached or detached.
        /// </summary>
        private EventHandler<SearchProgressChangedEventArgs<ItemType>> ProgressChangedInternal;
        private List<ItemType> _SearchResult;

        public event EventHandler<SearchProgressChangedEventArgs<ItemType>> ProgressChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { this.ProgressChangedInternal += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { this.ProgressChangedInternal -= value; }
        }

        public IList<ItemType> SearchResult
        {
            // AsReadOnly wraps the live list rather than copying it, so a caller holding this view
            // sees later additions.
            get { return _SearchResult.AsReadOnly(); }
        }

        protected override void ProcessPartialResult(IList<SimpleItem> items)
        {
            ItemType item;
            foreach (SimpleItem currentItem in items)
            {

                item = new ItemType();
                item.BaseItem = currentItem;

                _SearchResult.Add(item);
            }
        }

        protected override AsyncOperation GetInternalSearchOperation(SearchMode searchMode)
        {
            // The base operation is typed as a SearchProgress operation and handed to
            // SearchInternal, which runs it nested inside the new typed operation.
            return new AsyncOperation<SearchProgress<ItemType>>(this.SearchInternal((AsyncOperation<SearchProgress>)base.GetInternalSearchOperation(searchMode)));
        }

        public AsyncOperation<SearchProgress<ItemType>> GetSearchOperation(SearchMode searchMode)
        {
            // The cast holds because the override above always builds an operation of this type.
            return (AsyncOperation<SearchProgress<ItemType>>)GetInternalSearchOperation(searchMode);
        }

        IEnumerable<OperationAction> SearchInternal(AsyncOperation<SearchProgress> baseOperation)
        {
            // Each run starts with an empty result list, discarding the results of an earlier run.
            _SearchResult = new List<ItemType>();
            using (baseOperation)
            {
                PopulateInternalPropertiesToLoadList();
                baseOperation.ProgressChanged += InternalSearchOperation_ProgressChanged;

                yield return new NestedOperation(baseOperation, true, null);
            }
        }

        void PopulateInternalPropertiesToLoadList()
        {
            // Properties named by the caller take precedence: the schema-derived list is used only
            // while the list is still empty, and a second run finds it filled and adds nothing.
            if (InternalPropertiesToLoad.Count != 0)
            {
                return;
            }
            SchemaClassAttribute[] attributes = SchemaClassAttribute.GetAttributes(typeof(ItemType));
            foreach (SchemaClassAttribute attribute in attributes)
            {
                foreach (string fieldValue in SchemaHelper.ExtractFieldValues(attribute.SchemaClass))
                {
                    InternalPropertiesToLoad.Add(fieldValue);
                }
            }
        }

        void InternalSearchOperation_ProgressChanged(object sender, ProgressChangedEventArgs<SearchProgress> e)
        {
            SearchProgressChangedEventArgs<ItemType> args;
            List<ItemType> items = new List<ItemType>();
            ItemType item;
            foreach (SimpleItem current in e.Status.Items)
            {
                item = new ItemType();
                item.BaseItem = current;
                items.Add(item);
            }

            // The handler receives fresh ItemType wrappers for this batch together with the
            // batch's range.
            args = new SearchProgressChangedEventArgs<ItemType>(e.Status.Range, items.AsReadOnly());
            OnProgressChanged(args);
        }

        protected override void RegisterEvents(AsyncOperation operation)
        {
            ((AsyncOperation<SearchProgress<ItemType>>)operation).ProgressChanged += this.SearchOperation_ProgressChanged;
        }

        void SearchOperation_ProgressChanged(object sender, ProgressChangedEventArgs<SearchProgress<ItemType>> e)
        {
            SearchProgressChangedEventArgs<ItemType> args = new SearchProgressChangedEventArgs<ItemType>(e.Status.Range, e.Status.Items);
            this.OnProgressChanged(args);
            // Copying Cancel back lets a handler's cancel request reach the typed operation's
            // progress arguments.
            e.Cancel = args.Cancel;
        }

        void OnProgressChanged(SearchProgressChangedEventArgs<ItemType> e)
        {
            if (ProgressChangedInternal != null)
            {
                ProgressChangedInternal(this, e);
            }
        }

        public Searcher(string searchRoot, Connection connection, params string[] propertiesToLoad) : base(searchRoot, connection, propertiesToLoad)
        {
            _SearchResult = new List<ItemType>();
        }

        public Searcher(Uri searchRoot, Connection connection, params string[] propertiesToLoad) : base(searchRoot, connection, propertiesToLoad)
        {
            _SearchResult = new List<ItemType>();
        }
    }

}

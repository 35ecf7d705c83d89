using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SolbeNex.Data;
using SolbeNex.Expressions;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;
using Expression = SolbeNex.Expressions.Expression;
using IItemCollection = SolbeNex.Exchange.EntityInterfaces.IItemCollection;
using IItem = SolbeNex.Exchange.EntityInterfaces.IItem;
using IMailbox = SolbeNex.Exchange.EntityInterfaces.IMailbox;
using Searcher = SolbeNex.Exchange.WebDav.Searcher;

namespace SolbeNex.Exchange.WebDav
{
    public partial class ItemCollection
    {
        #region events

        /// <summary>
        /// Occurs when an item of the <see cref="ItemCollection"/> has been changed by the underlying <see cref="Searcher"/>.
        /// </summary>
        public event EventHandler<FindProgressChangedEventArgs> RefreshProgressChanged;

        /// <summary>
        /// Occurs when the <see cref="RefreshAsync()"/> method is finished.
        /// </summary>
        public event AsyncCompletedEventHandler RefreshCompleted;

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the <see cref="DateRange"/> to search for items in the folder.
        /// </summary>
        public DateRange DateRange
        {
            get { return _Searcher.DateRange; }
            set { _Searcher.DateRange = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="Mailbox"/> including the items in this collection.
        /// </summary>
        public Mailbox AssociatedMailbox
        {
            get { return _AssociatedMailbox; }
            set
            {
                _AssociatedMailbox = value;
                foreach (var item in _Items)
                    item.AssociatedMailbox = value;
            }
        }

        IMailbox IItemCollection.AssociatedMailbox
        {
            get { return _AssociatedMailbox; }
            set
            {
                if (!(value is Mailbox))
                    throw new InvalidOperationException("The specified mailbox has an invalid type.");
                AssociatedMailbox = value as Mailbox;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="ItemFilterOptions"/> defining which items of a folder should be found by searches.
        /// </summary>
        public ItemFilterOptions FilterOptions
        {
            get { return _FilterOptions; }
            set
            {
                if (value == _FilterOptions) return;
                _FilterOptions = value;
            }
        }

        /// <summary>
        /// Gets the number of items in this collection.
        /// </summary>
        public int Count
        {
            get { return _Items.Count; }
        }

        /// <summary>
        /// Gets or sets the <see cref="PropertyScope"/> specifying the default values for properties which will be requested by finders.
        /// </summary>
        public PropertyScope PropertyScope
        {
            get { return _Searcher.PropertyScope; }
            set { _Searcher.PropertyScope = value; }
        }

        IItem IItemCollection.this[int index]
        {
            get { return this[index]; }
        }

        IItem IItemCollection.this[string name]
        {
            get { return this[name]; }
        }

        /// <summary>
        /// Gets an object defining the properties which are requested for a Search.
        /// </summary>
        public IList<IPropertyDefinition> PropertiesToLoad
        {
            get { return _Searcher.PropertiesToLoad; }
        }

        /// <summary>
        /// Gets or sets the scope of searches.
        /// </summary>
        public SearchScope Scope
        {
            get { return _Searcher.Scope; }
            set { _Searcher.Scope = value; }
        }

        /// <summary>
        /// Gets or sets the filter criteria for finding items in the <see cref="ItemCollection"/>.
        /// </summary>
        public Expression Constraints
        {
            get { return _Constraint; }
            set { _Constraint = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="OrderBy"/> sort rules for the search.
        /// </summary>
        public string OrderBy
        {
            get { return _Searcher.OrderBy; }
            set { _Searcher.OrderBy = value; }
        }

        #endregion

        #region item collection

        /// <summary>
        /// Gets the <b>Item</b> object at the position specified in <i>index</i>.
        /// </summary>
        /// <param name="index">The position of the <b>Item</b> object to return. Must be a whole number between zero and <see cref="Count"/> minus one.</param>
        /// <returns>The <b>Item</b> object.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><i>index</i> is not a valid value.</exception>
        public Item this[int index]
        {
            get { return _Items[index]; }
        }

        /// <summary>
        /// Gets the <b>Item</b> object with the specified <i>name</i>.
        /// </summary>
        /// <param name="name">A string representing the name of the <b>Item</b> object.</param>
        /// <returns>The <b>Item</b> object. Returns <b>null</b> if the name specified does not exist in the collection.</returns>
        /// <exception cref="ArgumentNullException"><i>name</i> is null or an empty string</exception>
        public Item this[string name]
        {
            get
            {
                if (string.IsNullOrEmpty(name))
                    throw new ArgumentNullException("name");

                Uri address = HttpPathUtility.GetUrlForRelativeName(_Folder.Address, name);
                return _Items.Find(delegate (Item item)
                {
                    return item.Address == address;
                });
            }
        }

        IEnumerator<Item> IEnumerable<Item>.GetEnumerator()
        {
            return _Items.GetEnumerator();
        }

        #endregion

        #region methods

        #region AddItemClass [method]

        /// <summary>
        /// Adds an Item class to look for with the current and future searches.
        /// </summary>
        /// <param name="outlookMessageClass">The Outlook message class as string to search for.</param>
        public void AddItemClass(string outlookMessageClass)
        {
            _MessageClasses.Add(outlookMessageClass);
        }

        void IItemCollection.AddItemClass(Type itemType)
        {
            _Searcher.AddItemClass(itemType);
            var attributes = SchemaAttribute.GetAttributes(itemType, true);
            _MessageClasses.Add(attributes[0].OutlookMessageClass);
        }

        IItem IItemCollection.Add(Type itemType)
        {
            var item = Item.Create(_Folder, itemType);
            item.AssociatedMailbox = _AssociatedMailbox;
            _Items.Add(item);
            return item;
        }

        /// <summary>
        /// Adds an Item class to look for with the current and future searches.
        /// </summary>
        /// <typeparam name="ItemType">The type of the item.</typeparam>
        public void AddItemClass<ItemType>()
            where ItemType : Item

        {
            ((IItemCollection)this).AddItemClass(typeof(ItemType));
        }

        #endregion

        #region initialization

        private void Initialize()
        {
            _MessageClasses = new List<string>();

            _Searcher = new Searcher(_Folder.Address, _Folder.Connection);
            WellknownFolderClassNames.ConfigureSearcher(_Folder.FolderType, SolbeNex.Exchange.Extensibility.EntityProvider.GetWrapperForImplementation<SolbeNex.Exchange.Searcher>(_Searcher));
        }

        #endregion

        #region RefreshAsync [method]

        private void RefreshAsyncProgressChanged(object sender, ProgressStatusChangedEventArgs e)
        {
            var status = (FindProgress)e.Status;
            var args = new FindProgressChangedEventArgs(status.Range, status.Count, e.UserState);
            OnRefreshProgressChanged(args);
        }

        /// <summary>
        /// Raises the <see cref="ItemCollection.RefreshProgressChanged"/> event.
        /// </summary>
        /// <param name="e">A <see cref="FindProgressChangedEventArgs"/> that contains event data.</param>
        private void OnRefreshProgressChanged(FindProgressChangedEventArgs e)
        {
            if (RefreshProgressChanged != null)
                RefreshProgressChanged(this, e);
        }

        /// <summary>
        /// Resends the find all message to the server.
        /// The results are send via the events 
        /// <see cref="ItemCollection.RefreshProgressChanged"/> and <see cref="RefreshCompleted"/>.
        /// </summary>
        public void Refresh()
        {
            var operation = GetRefreshOperation();
            operation.ProgressChanged += RefreshAsyncProgressChanged;
            operation.RunSynchronously();
        }

        /// <summary>
        /// Resends the find all message asynchronously to the server.
        /// The results are send via the events 
        /// <see cref="ItemCollection.RefreshProgressChanged"/> and <see cref="RefreshCompleted"/>.
        /// </summary>
        public void RefreshAsync()
        {
            var operation = GetRefreshOperation();
            operation.Completed += RefreshCompleted;
            operation.ProgressChanged += RefreshAsyncProgressChanged;
            operation.Run();
        }

        /// <summary>
        /// Returns an instance of an object implementing the <see cref="IAsyncOperation"/> interface which encapsules the asynchronous refresh of the <see cref="Folder"/>.
        /// </summary>
        /// <returns>An <see cref="IAsyncOperation"/> instance.</returns>
        public virtual AsyncOperation GetRefreshOperation()
        {
            return new AsyncOperation<FindProgress>("Refresh", RefreshInternal(), _OperationsTracker);
        }

        private IEnumerable<OperationAction> RefreshInternal()
        {
            var parts = new List<Expression>();

            #region restrict to item classes

            if (_MessageClasses.Count == 0)
                _Searcher.AddItemClass<Item>();

            if ((FilterOptions & ItemFilterOptions.LimitToItemClasses) == ItemFilterOptions.LimitToItemClasses)
            {
                if (_MessageClasses.Count > 0)
                {
                    foreach (var messageClass in _MessageClasses)
                        parts.Add(Expression.Equals(WellknownProperties.Item.MessageClass, messageClass));

                    if (parts.Count > 1)
                    {
                        Expression expr = Expression.Or(parts.ToArray());
                        parts = new List<Expression>();
                        parts.Add(expr);
                    }
                }
                else
                {
                    var attribute = SchemaAttribute.GetAttributes(typeof(Item), false)[0];
                    parts.Add(Expression.Equals(WellknownProperties.Item.MessageClass, attribute.OutlookMessageClass));
                }
            }

            #endregion

            parts.Add(Expression.Equals(WellknownProperties.Dav.IsFolder, false));
            if (Constraints != null)
                parts.Add(Constraints);

            #region remove hidden items

            if ((FilterOptions & ItemFilterOptions.IncludeHidden) != ItemFilterOptions.IncludeHidden)
                parts.Add(Expression.Equals(WellknownProperties.Item.IsHidden, false));

            #endregion

            var expression = Expression.And(parts.ToArray());
            _Searcher.Constraints = expression;
            var operation = _Searcher.GetFindAllOperation();
            yield return new NestedOperation(operation);

            _Items.Clear();
            _Items.AddRange(_Searcher.SearchResult);

            foreach (var item in _Items)
                item.AssociatedMailbox = _AssociatedMailbox;
        }

        #endregion

        #region Add [method]

        public ItemType Add<ItemType>()
            where ItemType: Item

        {
            var item = Item.Create<ItemType>(_Folder);
            item.AssociatedMailbox = AssociatedMailbox;
            _Items.Add(item);
            return item;
        }
        #endregion

        #region GetEnumerator [method]

        public IEnumerator GetEnumerator()
        {
            return _Items.GetEnumerator();
        }

        #endregion

        #endregion
    }
}

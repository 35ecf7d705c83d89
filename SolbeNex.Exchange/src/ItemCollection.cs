using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Exchange.Extensibility;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// Represents a collection of exchange items.
	/// </summary>
	public class ItemCollection : IEnumerable<Item>
	{
		private readonly IItemCollection _Implementation;

		/// <summary>
		/// Initializes a new instance of the item collection class for the specified path and credentials.
		/// </summary>
		/// <param name="path">String containing the connection path</param>
		/// <param name="connection">The connection to use for this entity.</param>
		public ItemCollection(string path, Connection connection)
		{
			_Implementation = EntityProvider.GetEntityImplementation<IItemCollection>(path, connection);
		}

		/// <summary>
		/// Occurs when items are added or removed from the collection, or when any item in the collection is updated.
		/// </summary>
        public event EventHandler ContentChanged
        {
            add { _Implementation.ContentChanged += value; }
            remove { _Implementation.ContentChanged -= value; }
        }

		/// <summary>
		/// Occurs when an asynchronous enabling of server-based notifications completes.
		/// </summary>
		public event AsyncCompletedEventHandler EnableServersideNotificationsCompleted
		{
			add { _Implementation.EnableServersideNotificationsCompleted += value; }
			remove { _Implementation.EnableServersideNotificationsCompleted -= value; }
		}

	    /// <summary>
	    /// Enables server-side notifications.
	    /// </summary>
	    public void EnableServersideNotifications()
	    {
	        _Implementation.EnableServersideNotifications();
	    }

	    /// <summary>
	    /// Enables server-side notification asynchronously.
	    /// </summary>
	    public void EnableServersideNotificationsAsync()
	    {
	        _Implementation.EnableServersideNotificationsAsync();
	    }

		/// <summary>
		/// Gets or sets a date range filter on a collection of items returned from Find operations.
		/// </summary>
        public DateRange DateRange
        {
	        get { return _Implementation.DateRange; }
	        set { _Implementation.DateRange = value; }
        }

		/// <summary>
		/// Gets an asynchronous operation that enables server-side notifications.
		/// </summary>
		/// <returns>The asynchronous operation object that performs the task</returns>
		public AsyncOperation GetEnableServersideNotificationsOperation()
		{
			return _Implementation.GetEnableServersideNotificationsOperation();
		}

	    /// <summary>
	    /// Gets or sets the mailbox in which to create items.
	    /// </summary>
	    public Mailbox AssociatedMailbox
	    {
	        get { return (Mailbox)EntityProvider.GetWrapperForImplementation(_Implementation.AssociatedMailbox); }
	        set { _Implementation.AssociatedMailbox = value != null ? value.Implementation : null; }
	    }

	    /// <summary>
        /// Initializes a new instance of the item collection class for the specified items.
        /// </summary>
        /// <param name="implementation">IItemCollection object</param>
        public ItemCollection(IItemCollection implementation)
		{
			_Implementation = implementation;
		}

		/// <summary>
		/// Loads and refreshes the contents of the folder.
		/// </summary>
        public void Refresh()
		{
			_Implementation.Refresh();
		}

		/// <summary>
		/// Adds an item class to the query constraints.
		/// </summary>
		/// <typeparam name="ItemType">The type of item that is being added as a query constraint.</typeparam>
        public void AddItemClass<ItemType>()
		{
			_Implementation.AddItemClass(EntityProvider.GetEntityImplementationType<ItemType>(Connection));
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the items collection should include deleted items or synchronization information.
		/// </summary>
        public PropertyScope PropertyScope
        {
            get { return _Implementation.PropertyScope; }
            set { _Implementation.PropertyScope = value; }
        }

		/// <summary>
		/// Adds an item class to the query constraints.
		/// </summary>
		/// <param name="outlookMessageClass">The message class to filter for.</param>
		public void AddItemClass(string outlookMessageClass)
		{
			_Implementation.AddItemClass(outlookMessageClass);
		}

		/// <summary>
		/// Gets or sets a value that indicates whether or how to include messages or deleted items in the items collection.
		/// </summary>
		public ItemFilterOptions FilterOptions
		{
			get { return _Implementation.FilterOptions; }
			set { _Implementation.FilterOptions = value; }
		}

		/// <summary>
		/// Loads and refreshes the contents of the collection from its source asynchronously.
		/// </summary>
		/// <remarks>
		/// The RefreshAsync method is an asynchronous version of the Refresh method.
		/// The Refresh method loads and refreshes the current query results by doing a search of the item store.
		/// The RefreshCompleted event is raised when this asynchronous operation completes.
		/// </remarks>
		public void RefreshAsync()
		{
			_Implementation.RefreshAsync();
		}

		/// <summary>
		/// Gets an asynchronous operation that loads and refreshes the contents of the entity from its source.
		/// </summary>
		/// <returns>The asynchronous operation object that performs the task</returns>
		public AsyncOperation GetRefreshOperation()
		{
			return _Implementation.GetRefreshOperation();
		}

		/// <summary>
		/// Adds an item to the items collection.
		/// </summary>
		/// <remarks>
		/// Creates a new item and adds it to the items collection.
		/// Any valid Item type can be added.
		/// The Add method is only valid on a Microsoft Exchange® 2000 Server item store.
		/// The Save method is called on the new item before this method returns.
		/// </remarks>
        /// <typeparam name="ItemType">Item type to add to the collection</typeparam>
        /// <returns>The created item.</returns>
        public ItemType Add<ItemType>() where ItemType : Item
		{
			return (ItemType)EntityProvider.GetWrapperForImplementation(_Implementation.Add(EntityProvider.GetEntityImplementationType<ItemType>(Connection)));
		}

		/// <summary>
		/// Gets the number of items in the collection.
		/// </summary>
		public int Count
		{
			get { return _Implementation.Count; }
		}

		/// <summary>
		/// Gets the item at the specified index location in the collection.
		/// </summary>
		public Item this[int index]
		{
			get { return (Item)EntityProvider.GetWrapperForImplementation(_Implementation[index]); }
		}

		/// <summary>
		/// Gets the item with the specified file name from the item store.
		/// </summary>
		public Item this[string name]
		{
			get { return (Item)EntityProvider.GetWrapperForImplementation(_Implementation[name]); }
		}

		/// <summary>
		/// Gets a list of properties that will be initialized during LDAP-based operations.
		/// </summary>
		/// <remarks>
		/// Refer to [MS-OXCFOLD] for further details about Exchange object's properties.
		/// </remarks>
		/// <example>
		/// For example, if you are interested in retrieving the subject of an item during calls to Find, you would use:
		/// <code lang="C#">
		/// folder.Items.PropertiesToLoad.Add("PR_SUBJECT");
		/// </code>
		/// </example>
		public IList<SolbeNex.Data.IPropertyDefinition> PropertiesToLoad
		{
			get { return _Implementation.PropertiesToLoad; }
		}

		/// <summary>
		/// Gets the depth (i.e. current folder or subfolders) of the search operation
		/// </summary>
        public SearchScope Scope
        {
            get { return _Implementation.Scope; }
            set { _Implementation.Scope = value; }
        }

		/// <summary>
		/// Gets or sets an expression to limit the results for the collection of items returned from Find operations.
		/// </summary>
		public SolbeNex.Expressions.Expression Constraints
		{
			get { return _Implementation.Constraints; }
			set { _Implementation.Constraints = value; }
		}

		/// <summary>
		/// Gets or sets the sort order of the collection of items returned by a Find operation.
		/// </summary>
		public string OrderBy
		{
			get { return _Implementation.OrderBy; }
			set { _Implementation.OrderBy = value; }
		}

        /// <summary>
        /// Gets the connection object that is assigned to this collection.
        /// </summary>
        /// <remarks>
        /// This connection will be used for all operations requiring server access.
        /// </remarks>
        public Connection Connection
        {
            get { return _Implementation.Connection; }
        }

		/// <summary>
		/// Occurs when an asynchronous refresh operation completes.
		/// </summary>
		public event AsyncCompletedEventHandler RefreshCompleted
		{
			add { _Implementation.RefreshCompleted += value; }
			remove { _Implementation.RefreshCompleted -= value; }
		}

		/// <summary>
		/// Raised during the execution of the Refresh method.
		/// </summary>
		public event EventHandler<FindProgressChangedEventArgs> RefreshProgressChanged
		{
			add { _Implementation.RefreshProgressChanged += value; }
			remove { _Implementation.RefreshProgressChanged -= value; }
		}

	    /// <summary>
		/// Retrieves an item enumerator that can be used to iterate thought the collection.
		/// </summary>
		public IEnumerator<Item> GetEnumerator()
		{
			foreach (IItem item in _Implementation)
    	    {
                yield return (Item)EntityProvider.GetWrapperForImplementation(item);
	        }
		}

	    IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}

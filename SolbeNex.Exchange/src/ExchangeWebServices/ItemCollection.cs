/*
 * Holds the items of one folder as loaded by its last refresh, and passes the search settings
 * (date range, scope, constraints, order, page size, properties to load) through to a Searcher
 * built for that folder. A refresh runs the searcher's find-all as a nested operation and then
 * replaces the held items with its results, so the list changes only when a refresh finishes. When
 * FilterOptions asks for it, the refresh narrows the searcher's constraints to the registered
 * message classes for that one find and then restores them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using SolbeNex.Data;
using SolbeNex.Expressions;
using SolbeNex.Threading;
using Microsoft.Exchange.WebServices;
using SolbeNex.Exchange.EntityInterfaces;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange.ExchangeWebServices
{
	using Extensibility;

	public class ItemCollection : IItemCollection, IEnumerable<Item>
	{
		private ItemFilterOptions _FilterOptions;
		public event EventHandler ContentChanged;
		public event AsyncCompletedEventHandler EnableServersideNotificationsCompleted;
		public event EventHandler<FindProgressChangedEventArgs> RefreshProgressChanged;

		public int Count
		{
			get { return _Items.Count; }
		}

		private readonly Folder _Folder;
		private readonly Searcher _Searcher;
		private readonly AsyncOperationTracker _OperationTracker = new AsyncOperationTracker();
		/// <summary>
		/// Snapshot of the last finished refresh that Count, the indexers and enumeration read; the
		/// Add methods here leave it unchanged.
		/// </summary>
		private readonly List<Item> _Items = new List<Item>();
		/// <summary>
		/// Message classes for the LimitToItemClasses filter; duplicates are kept, and each entry
		/// becomes one more OR term.
		/// </summary>
		private readonly List<string> _MessageClasses = new List<string>();

		public ItemCollection(
			Folder folder)
		{
			_Searcher = new Searcher(folder);
			_Folder = folder;
		}

		public T Add<T>()
			where T : Item, new()
		{
			return Item.CreateItem<T>(_Folder);
		}

		public DateRange DateRange
		{
			get { return _Searcher.DateRange; }
			set { _Searcher.DateRange = value; }
		}

		public int CurrentPage
		{
			get { return _Searcher.CurrentPage; }
		}

		public bool SearchCompleted
		{
			get { return _Searcher.SearchCompleted; }
		}

		public IList<Uri> AdditionalSearchRoots
		{
			get { return _Searcher.AdditionalSearchRoots; }
		}

		public SearchScope Scope
		{
			get { return _Searcher.Scope; }
			set { _Searcher.Scope = value; }
		}

		/// <summary>
		/// ConstraintExpression and Constraints read and write the same searcher property, and
		/// while a refresh is running both return the combined expression.
		/// </summary>
		public Expression ConstraintExpression
		{
			get { return _Searcher.Constraints; }
			set { _Searcher.Constraints = value; }
		}

		public string OrderBy
		{
			get { return _Searcher.OrderBy; }
			set { _Searcher.OrderBy = value; }
		}

		public IList<IPropertyDefinition> PropertiesToLoad
		{
			get { return _Searcher.PropertiesToLoad; }
		}

		public int PageSize
		{
			get { return _Searcher.PageSize; }
			set { _Searcher.PageSize = value; }
		}

		public Connection Connection
		{
			get { return _Searcher.Connection; }
		}

		public Item this[int index]
		{
			get { return _Items[index]; }
		}

		Exchange.EntityInterfaces.IItem IItemCollection.this[int index]
		{
			get { return _Items[index]; }
		}

		/// <summary>
		/// Gets the item with the given id, or null if the collection holds none.
		/// </summary>
		public Item this[string name]
		{
			get
			{
				// An empty id is rejected like null, with ArgumentNullException; otherwise the
				// first item whose Id matches exactly is returned.
				if (string.IsNullOrEmpty(name))
					throw new ArgumentNullException("name");
				return _Items.Find(item => ((IItem)item).Id == name);
			}
		}

		Exchange.EntityInterfaces.IItem IItemCollection.this[string name]
		{
			get { return this[name]; }
		}

		/// <summary>
		/// Adds a message class that refreshes look for when <see cref="FilterOptions"/> has
		/// <see cref="ItemFilterOptions.LimitToItemClasses"/>.
		/// </summary>
		public void AddItemClass(string outlookMessageClass)
		{
			_MessageClasses.Add(outlookMessageClass);
		}

		/// <summary>
		/// Adds the message class of the item type (see <see cref="AddItemClass(string)"/>) and
		/// lets the searcher load the properties of its schema.
		/// </summary>
		public void AddItemClass(Type itemType)
		{
			_Searcher.AddItemClass(itemType);
			// Only the first schema attribute that names a message class is used; the break keeps
			// any later ones from being added.
			foreach (SchemaAttribute attribute in SchemaAttribute.GetAttributes(itemType))
			{
				if (attribute.OutlookMessageClass != null)
				{
					AddItemClass(attribute.OutlookMessageClass);
					break;
				}
			}
		}

		/// <summary>
		/// All three notification entry points throw NotSupportedException.
		/// </summary>
		public void EnableServersideNotifications()
		{
			throw new NotSupportedException();
		}

		public void EnableServersideNotificationsAsync()
		{
			throw new NotSupportedException();
		}

		public AsyncOperation GetEnableServersideNotificationsOperation()
		{
			throw new NotSupportedException();
		}

		public event AsyncCompletedEventHandler RefreshCompleted;

		public void Refresh()
		{
			// Runs on the calling thread; only RefreshAsync attaches the handler that raises
			// RefreshCompleted.
			GetRefreshOperation().RunSynchronously();
		}

		public void RefreshAsync()
		{
			AsyncOperation operation = GetRefreshOperation();
			operation.Completed += (sender, e) => OnRefreshCompleted(e);
			operation.Run();
		}

		protected virtual void OnRefreshCompleted(AsyncCompletedEventArgs e)
		{
			if (RefreshCompleted != null)
				RefreshCompleted(this, e);
		}

		public virtual AsyncOperation GetRefreshOperation()
		{
			// Each call wraps a new iterator, and iterator code runs only when the operation runs,
			// so constraints and filter options are read at run time, not here.
			return new AsyncOperation("Refresh", RefreshInternal(), _OperationTracker);
		}

		private IEnumerable<OperationAction> RefreshInternal()
		{
			Expression constraints = _Searcher.Constraints;
			// Example: classes IPM.Note and IPM.Contact with an existing constraint C give And(C,
			// Or(MessageClass = IPM.Note, MessageClass = IPM.Contact)); with no constraint the Or
			// is used alone. An empty class list leaves the constraints as they are, even with the
			// flag set.
			if ((_FilterOptions & ItemFilterOptions.LimitToItemClasses) == ItemFilterOptions.LimitToItemClasses && _MessageClasses.Count > 0)
			{
				Expression limit = Expression.Or(_MessageClasses.ConvertAll(messageClass => Expression.Equals(WellknownProperties.Item.MessageClass, messageClass)).ToArray());
				_Searcher.Constraints = (constraints == null) ? limit : Expression.And(constraints, limit);
			}
			try
			{
				yield return new NestedOperation(_Searcher.GetFindAllOperation());
			}
			finally
			{
				// Puts back the caller's constraints whether the find completes or the iterator is
				// disposed early, so the class limit does not stay on the searcher.
				_Searcher.Constraints = constraints;
			}
			// Cleared only after the find has returned, so readers see the old items until the new
			// results are copied in.
			_Items.Clear();
			foreach (Item item in _Searcher.SearchResult)
				_Items.Add(item);
		}

		IEnumerator<Item> IEnumerable<Item>.GetEnumerator()
		{
			return _Items.GetEnumerator();
		}

		public IEnumerator GetEnumerator()
		{
			return ((IEnumerable<Item>)this).GetEnumerator();
		}

		public ItemFilterOptions FilterOptions
		{
			get { return _FilterOptions; }
			set { _FilterOptions = value; }
		}

		public PropertyScope PropertyScope
		{
			get { return _Searcher.PropertyScope; }
			set { _Searcher.PropertyScope = value; }
		}

		public Expression Constraints
		{
			get { return _Searcher.Constraints; }
			set { _Searcher.Constraints = value; }
		}

		public IItem Add(Type itemType)
		{
			return Item.CreateItem(itemType, _Folder);
		}

		private IMailbox _AssociatedMailbox;
		public IMailbox AssociatedMailbox
		{
			get { return _AssociatedMailbox; }
			set { _AssociatedMailbox = value; }
		}
	}
}

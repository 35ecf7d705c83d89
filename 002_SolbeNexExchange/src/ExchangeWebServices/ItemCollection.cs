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
		private readonly List<Item> _Items = new List<Item>();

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

		public event AsyncCompletedEventHandler RefreshCompleted;

		public void Refresh()
		{
			GetRefreshOperation().RunSynchronously();
		}

		public void RefreshAsync()
		{
			GetRefreshOperation().Completed += (sender, e) => OnRefreshCompleted(e);
		}

		protected virtual void OnRefreshCompleted(AsyncCompletedEventArgs e)
		{
			if (RefreshCompleted != null)
				RefreshCompleted(this, e);
		}

		public virtual AsyncOperation GetRefreshOperation()
		{
			return new AsyncOperation("Refresh", RefreshInternal(), _OperationTracker);
		}

		private IEnumerable<OperationAction> RefreshInternal()
		{
			yield return new NestedOperation(_Searcher.GetFindAllOperation());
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

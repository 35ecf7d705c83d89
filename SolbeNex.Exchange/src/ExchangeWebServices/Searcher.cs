/*
 * Runs item searches against one Exchange Web Services folder and collects the returned items in
 * SearchResult. Callers set the scope, property shape, constraints, date range and page size, then
 * call FindPage or FindAll, either blocking or through an AsyncOperation. FindInternal is an
 * iterator that yields while each FindItem request is in flight. _CurrentPage and _SearchCompleted
 * keep their values between calls, so repeated FindPage calls step through the folder one page at
 * a time. Setting a date range replaces the indexed page view with a calendar view.
 */
using Microsoft.Exchange.WebServices;
using SolbeNex.Exchange.Extensibility;
using SolbeNex.Exchange.Properties;
using SolbeNex.Threading;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.Services.Protocols;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange.ExchangeWebServices
{
	public class Searcher : EntityInterfaces.ISearcher
	{
		readonly IList<Uri> _AdditionalSearchRoots = new List<Uri>();
		private DateRange _DateRange;
		readonly Folder _Folder;
		readonly AsyncOperationTracker _OperationTracker = new AsyncOperationTracker();
		readonly List<Data.IPropertyDefinition> _PropertiesToLoad = new List<Data.IPropertyDefinition>();
		SolbeNex.Expressions.Expression _Constraints;
		int _CurrentPage;
		/// <summary>
		/// Rows per request; PrepareRequest multiplies it by _CurrentPage to get the offset.
		/// </summary>
		int _PageSize = 200;
		string _OrderBy;
		readonly List<Item> _SearchResult = new List<Item>();
		SearchScope _Scope;
		bool _SearchCompleted;
		PropertyScope _PropertyScope;

		public Searcher(Folder folder)
		{
			if (folder == null)
			{
				throw new ArgumentNullException("folder");
			}
			_Folder = folder;
		}

		public Searcher(string id, Connection connection)
			: this(new Folder(id, connection))
		{
		}

		public IList<Item> SearchResult
		{
			get { return _SearchResult; }
		}

		IList<EntityInterfaces.IItem> EntityInterfaces.ISearcher.SearchResult
		{
			// ConvertAll builds a new list on each read, so edits to the returned list do not
			// reach _SearchResult.
			get { return _SearchResult.ConvertAll<EntityInterfaces.IItem>((Item input)=>input); }
		}

		public int CurrentPage
		{
			get { return _CurrentPage; }
		}

		public bool SearchCompleted
		{
			get { return _SearchCompleted; }
		}

		public IList<Uri> AdditionalSearchRoots
		{
			get { return _AdditionalSearchRoots; }
		}

		public SearchScope Scope
		{
			get { return _Scope; }
			set { _Scope = value; }
		}

		public DateRange DateRange
		{
			get { return _DateRange; }
			set { _DateRange = value; }
		}

		public SolbeNex.Expressions.Expression Constraints
		{
			get { return _Constraints; }
			set { _Constraints = value; }
		}

		public string OrderBy
		{
			get { return _OrderBy; }
			set { _OrderBy = value; }
		}

		public IList<SolbeNex.Data.IPropertyDefinition> PropertiesToLoad
		{
			get { return _PropertiesToLoad; }
		}

		public int PageSize
		{
			get { return _PageSize; }
			set { _PageSize = value; }
		}

		string EntityInterfaces.ISearcher.Id
		{
			get { return ((EntityInterfaces.IFolder)_Folder).Id; }
		}

		public Connection Connection
		{
			get { return _Folder.Connection; }
		}

		public PropertyScope PropertyScope
		{
			get { return _PropertyScope; }
			set { _PropertyScope = value; }
		}

		/// <summary>
		/// Adds the properties of the item type's schema to <see cref="PropertiesToLoad"/>.
		/// </summary>
		public void AddItemClass(Type itemType)
		{
			foreach (Data.IPropertyDefinition property in SchemaHelper.GetSchema(itemType))
			{
				// Skips properties already present, so calling this for several item types whose
				// schemas overlap adds no duplicates.
				if (!_PropertiesToLoad.Contains(property))
				{
					_PropertiesToLoad.Add(property);
				}
			}
		}

		public event AsyncCompletedEventHandler FindCompleted;

		public event EventHandler<FindProgressChangedEventArgs> FindProgressChanged;

		public AsyncOperation<FindProgress> GetFindPageOperation()
		{
			return new AsyncOperation<FindProgress>("Find", FindInternal(SearchMode.FindPage), _OperationTracker, false, null);
		}

		IEnumerable<OperationAction> FindInternal(SearchMode searchMode)
		{
			// The client is disposed when the iterator finishes or the operation disposes it
			// early.
			using (ExchangeServiceBinding client = WebServiceHelper.GetServiceClient(Connection))
			{
				// FindAll reads every page from the first; FindPage reads the page after the last one read.
				if (searchMode == SearchMode.FindAll)
				{
					_CurrentPage = 0;
				}
				do
				{
					FindItemType request = PrepareRequest();

					IAsyncResult ar = client.BeginFindItem(request, null, null);
					// Yields the wait handle so the operation resumes here once the response has
					// arrived, and only then calls EndFindItem.
					yield return new WaitForHandleOperation(ar.AsyncWaitHandle);

					try
					{
						// Only the first response message is read, matching the single parent
						// folder the request names.
						FindItemResponseMessageType response = (FindItemResponseMessageType)client.EndFindItem(ar).ResponseMessages.Items[0];

						WebServiceHelper.EvaluateResponseMessage(response);
						// FindPage keeps only the latest page, while FindAll clears only before
						// its first page and then appends each later page.
						if (searchMode == SearchMode.FindPage || _CurrentPage == 0)
						{
							SearchResult.Clear();
						}

						ItemType[] items = ((ArrayOfRealItemsType)response.RootFolder.Item).Items;

						if (items != null)
						{
							foreach (ItemType item in items)
							{
								SearchResult.Add(Item.CreateItemForEWSItem(item, Connection));
							}
						}
						_CurrentPage++;
						// The server's flag ends the FindAll loop once the last item in range has
						// been returned.
						_SearchCompleted = response.RootFolder.IncludesLastItemInRange;
					}
					catch (SoapException ex)
					{
						// SOAP faults are rethrown as the exception WebServiceHelper builds from
						// them.
						throw WebServiceHelper.ProcessException(ex);
					}
				} while (searchMode == SearchMode.FindAll && !_SearchCompleted);
			}
		}

		protected virtual FindItemType PrepareRequest()
		{
			FindItemType request = new FindItemType();
			request.ParentFolderIds = new BaseFolderIdType[] { _Folder.Id };

			request.ItemShape = new ItemResponseShapeType();
			switch (_PropertyScope)
			{
				case PropertyScope.All:
					request.ItemShape.BaseShape = DefaultShapeNamesType.AllProperties;
					break;
				case PropertyScope.Identification:
					request.ItemShape.BaseShape = DefaultShapeNamesType.IdOnly;
					break;
				case PropertyScope.Default:
					request.ItemShape.BaseShape = DefaultShapeNamesType.Default;
					break;
			}
			request.ItemShape.BodyType = BodyTypeResponseType.Best;
			request.ItemShape.IncludeMimeContent = true;

			if (Constraints != null)
			{
				request.Restriction = ConstraintConverter.ConvertExpression(Constraints);
			}

			// With a date range, the calendar view ignores _CurrentPage, so every request asks for
			// the same range.
			if (DateRange != null)
			{
				CalendarViewType calendarView = new CalendarViewType();
				calendarView.StartDate = DateRange.StartDate;
				calendarView.EndDate = DateRange.EndDate;
				request.Item = calendarView;
			}
			else
			{
				IndexedPageViewType pageView = new IndexedPageViewType();
				pageView.BasePoint = IndexBasePointType.Beginning;
				// Example: with PageSize 200 and _CurrentPage 2, the request starts at item 400
				// from the beginning.
				pageView.Offset = _CurrentPage * PageSize;
				pageView.MaxEntriesReturned = PageSize;
				pageView.MaxEntriesReturnedSpecified = true;
				request.Item = pageView;
			}

			// Only Shallow and SoftDeleted are mapped; any other scope throws
			// NotSupportedException before a request is sent.
			switch (Scope)
			{
				case SearchScope.Shallow:
					request.Traversal = ItemQueryTraversalType.Shallow;
					break;
				case SearchScope.SoftDeleted:
					request.Traversal = ItemQueryTraversalType.SoftDeleted;
					break;
				default:
					throw new NotSupportedException(String.Format("The searchscope {0} is not supported.", Scope));
			}
			return request;
		}

		public AsyncOperation<FindProgress> GetFindAllOperation()
		{
			return new AsyncOperation<FindProgress>("Find", FindInternal(SearchMode.FindAll), _OperationTracker, false, null);
		}

		public void FindAll()
		{
			// Blocks until the iterator finishes; FindCompleted is raised only on the Async paths.
			GetFindAllOperation().RunSynchronously();
		}

		public void FindPage()
		{
			GetFindPageOperation().RunSynchronously();
		}

		public void FindAllAsync()
		{
			AsyncOperation operation = GetFindAllOperation();
			// The handler is attached before Run so that completion is forwarded to FindCompleted.
			operation.Completed += (sender, e) => OnFindCompleted(e);
			operation.Run();
		}

		void OnFindCompleted(AsyncCompletedEventArgs e)
		{
			// Copying the delegate to a local means an unsubscribe between the null check and the
			// call cannot cause a null call.
			var handler = FindCompleted;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		public void FindPageAsync()
		{
			AsyncOperation operation = GetFindPageOperation();
			operation.Completed += (sender, e) => OnFindCompleted(e);
			operation.Run();
		}
	}
}

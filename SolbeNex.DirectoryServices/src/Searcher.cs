using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices.Protocols;
using System.Linq;
using SolbeNex.Data;
using SolbeNex.Threading;
using System.Diagnostics;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.DirectoryServices
{
    /// <summary>
    /// Use the Searcher class to execute a search against a directory server to search for
    /// directory items.
    /// </summary>
    public class Searcher
    {
        /// <summary>
        /// Indicated that the search root should be initialized with the default naming context
        /// of the root dse.
        /// </summary>
        public const string DefaultDomain = "_DefaultDomain";
        /// <summary>
        /// Indicated that the search root should be initialized with the root naming context
        /// of the root dse.
        /// </summary>
        public const string RootDomain = "_RootDomain";
        private readonly AsyncOperationTracker _OperationTracker = new AsyncOperationTracker();

        int _SizeLimit;
        PropertyDefinitionCollection _PropertiesToLoad;
        string _Constraints;
        SearchScope _Scope;
        Connection _Connection;
        string _SearchRoot;
        readonly List<Item> _Result;
        int _PageSize;
        readonly List<SortKey> _SortKeys;
        NamingContextScope _NamingContextScope;
        bool _IncludeDeletedItems;
        SearchToken _SearchToken;

        /// <summary>
        /// Occurs when search progress changed
        /// </summary>
        public event ProgressStatusChangedEventHandler FindProgressChanged;

        /// <summary>
        /// Occurs when find operation is completed
        /// </summary>
        public event AsyncCompletedEventHandler FindCompleted;

        /// <summary>
        /// Gets or sets the search token which will be used to continue
        /// an already initiated search procedure.
        /// </summary>
        public SearchToken SearchToken
        {
            [DebuggerStepThrough]
            get { return this._SearchToken; }
            [DebuggerStepThrough]
            set { this._SearchToken = value; }
        }

        /// <summary>
        /// Gets or sets the value, that determines whether to include deleted items in the
        /// search.
        /// </summary>
        public bool IncludeDeletedItems
        {
            [DebuggerStepThrough]
            get { return this._IncludeDeletedItems; }
            [DebuggerStepThrough]
            set { this._IncludeDeletedItems = value; }
        }

        /// <summary>
        /// Gets or sets the scope the directory naming context will be searched.
        /// </summary>
        public NamingContextScope NamingContextScope
        {
            [DebuggerStepThrough]
            get { return this._NamingContextScope; }
            [DebuggerStepThrough]
            set { this._NamingContextScope = value; }
        }

        /// <summary>
        /// Gets the collection of sortkeys to use when sorting the search results.
        /// </summary>
        public IList<SortKey> SortKeys
        {
            [DebuggerStepThrough]
            get { return this._SortKeys; }
        }

        /// <summary>
        /// Gets or sets the number of items to be returned on each search.
        /// </summary>
        public int PageSize
        {
            [DebuggerStepThrough]
            get { return this._PageSize; }
            [DebuggerStepThrough]
            set { this._PageSize = value; }
        }

        /// <summary>
        /// Gets the list of items found.
        /// </summary>
        public IList<Item> SearchResult
        {
            [DebuggerStepThrough]
            get { return this._Result; }
        }

        /// <summary>
        /// Gets or sets the distinguished name of the item where the search should start from.
        /// </summary>
        public string SearchRoot
        {
            [DebuggerStepThrough]
            get { return this._SearchRoot; }
            [DebuggerStepThrough]
            set { this._SearchRoot = value; }
        }

        /// <summary>
        /// Gets or sets the connection object, which the search object should use to search for items.
        /// </summary>
        public Connection Connection
        {
            [DebuggerStepThrough]
            get { return this._Connection; }
            [DebuggerStepThrough]
            set { this._Connection = value; }
        }

        /// <summary>
        /// Gets or set the search scope.
        /// </summary>
        public SearchScope Scope
        {
            get { return this._Scope; }
            set { this._Scope = value; }
        }

        /// <summary>
        /// Gets or sets the constraints, the search results should comply with.
        /// </summary>
        public string Constraints
        {
            get { return this._Constraints; }
            set { this._Constraints = value; }
        }

        /// <summary>
        /// Gets a list of propertydefinitions to load on each item found.
        /// </summary>
        public IList<IPropertyDefinition> PropertiesToLoad => this._PropertiesToLoad;

        /// <summary>
        /// Gets or sets the maximum number of search results to return. A size limit of 0 means
        /// there is no limit. A greater than zero size limit effectively behaves like a top-N.
        /// </summary>
        public int SizeLimit
        {
            get { return this._SizeLimit; }
            set { this._SizeLimit = value; }
        }

        /// <summary>
        /// Executes the search synchrously and returns ALL items which matches the search criterias.
        /// </summary>
        public void FindAll()
        {
            GetFindOperation(SearchMode.FindAll, false).RunSynchronously();
        }

        /// <summary>
        /// Executes the search synchrously and returns the next page of items found.
        /// </summary>
        public void FindPage()
        {
            GetFindOperation(SearchMode.FindPage, false).RunSynchronously();
        }

        void FindAsync(SearchMode mode, bool enablePartialResults)
        {
            AsyncOperation operation = GetFindOperation(mode, enablePartialResults);
            operation.Completed += this.FindCompleted;
            operation.ProgressChanged += this.FindProgressChanged;
            operation.Run();
        }

        /// <summary>
        /// Gets an AsyncOperation object which can be used to work with this search asynchronously.
        /// </summary>
        public virtual AsyncOperation GetFindOperation(SearchMode mode, bool enablePartialResults)
        {
            return new AsyncOperation("Find", SearchOperationInternal(mode, enablePartialResults), _OperationTracker);
        }

        IEnumerable<OperationAction> SearchOperationInternal(SearchMode mode, bool enablePartialResults)
        {
            this._Result.Clear();
            do
            {
                if (SearchToken == null && string.IsNullOrEmpty(this.SearchRoot) && NamingContextScope != NamingContextScope.IncludeSubDomains)
                {
                    throw new ArgumentException("A valid searchroot must be specified when not doing a forest wide search.");
                }

                if (this.SearchToken != null && !this.SearchToken.IsValid())
                {
                    throw new InvalidSearchTokenSpecifiedException("The specified search token is not valid");
                }


                if (this.SearchToken == null)
                {
                    this.SearchToken = new SearchToken(this.PageSize);
                }

                // if the search is a two-phase search (under the covers)
                if ((!this.SearchToken.IsValid() && this.SearchRoot == Searcher.DefaultDomain) ||
                    this.SearchRoot == Searcher.RootDomain)
                {
                    Item rootDse = new Item("", this.Connection);
                    if (this.SearchRoot == Searcher.DefaultDomain)
                    {
                        rootDse.PropertiesToLoad.Add(Constants.RootDse.DefaultNamingContext);
                    }
                    else
                    {
                        rootDse.PropertiesToLoad.Add(Constants.RootDse.RootNamingContext);
                    }

                    AsyncOperation refreshOperation = rootDse.GetRefreshOperation();
                    yield return new NestedOperation(refreshOperation);

                    if (this.SearchRoot == Searcher.DefaultDomain)
                    {
                        this.SearchRoot = rootDse.Properties.GetProperty<string>(Constants.RootDse.DefaultNamingContext).Value;
                    }
                    else
                    {
                        this.SearchRoot = rootDse.Properties.GetProperty<string>(Constants.RootDse.RootNamingContext).Value;
                    }
                }

                SearchRequest request;
                if (!this.SearchToken.IsValid())
                {
                    request = new SearchRequest(this.SearchRoot, this.Constraints,
                             this.Scope, this._PropertiesToLoad.ToStringArray());
                    this.SearchToken.Request = request;
                }
                else
                {
                    request = this.SearchToken.CreateRequest();
                }

                // If the search result is paged
                if (this.SearchToken.IsValid() || this.PageSize != 0)
                {
                    PageResultRequestControl prrc = new PageResultRequestControl(this.PageSize);
                    if (this.SearchToken.IsValid())
                    {
                        prrc.Cookie = this.SearchToken.Token;
                        prrc.PageSize = this.SearchToken.PageSize;
                    }
                    request.Controls.Add(prrc);
                }

                // If we've specified a sorting of the search result (a continued search has the controls of its first request)
                if (this.SortKeys.Count > 0 && !this.SearchToken.IsValid())
                {
                    request.Controls.Add(new SortRequestControl(this._SortKeys.ToArray()));
                }

                switch (this.SearchToken.IsValid() ? NamingContextScope.None : this.NamingContextScope)
                {
                    case NamingContextScope.Domain:
                        request.Controls.Add(new SearchOptionsControl(SearchOption.DomainScope));
                        break;
                    case NamingContextScope.IncludeSubDomains:
                        request.Controls.Add(new SearchOptionsControl(SearchOption.PhantomRoot));
                        break;
                    case NamingContextScope.None:
                        break;
                    default:
                        throw new ArgumentException("The specified value of the NamingContextScope is invalid",
                                                    "NamingContextScope");
                }

                // if deleted items should be included i the search
                if (this.IncludeDeletedItems && !this.SearchToken.IsValid())
                {
                    request.Controls.Add(new ShowDeletedControl());
                }

                // if a size limit is specified
                if (this.SizeLimit > 0)
                {
                    request.SizeLimit = this.SizeLimit;
                }

                SearchResponse response;

                if (enablePartialResults)
                {
                    // execute the search asynchrously
                    AsyncOperation<DirectoryResponse> o = this.Connection.GetSendRequestOperation(request,
                        new Converter<object, Item>(
                            delegate(object entry)
                            {
                                var e = entry as SearchResultEntry;
                                if (e == null)
                                {
                                    return null;
                                }
                                return new Item(e.DistinguishedName, e.Attributes, this.Connection);
                            }));
                    yield return new NestedOperation(o);
                    response = (SearchResponse)o.Result;
                }
                else
                {
                    // execute the search asynchrously
                    AsyncOperation<DirectoryResponse> o = this.Connection.GetSendRequestOperation(request);
                    yield return new NestedOperation(o);
                    response = (SearchResponse)o.Result;

                    List<Item> items = new List<Item>();
                    foreach (SearchResultEntry entry in response.Entries)
                    {
                        items.Add(new Item(entry.DistinguishedName, entry.Attributes, this.Connection));
                    }
                    this._Result.AddRange(this.SizeLimit > 0 ? items.Take(this.SizeLimit - this._Result.Count) : items);
                }
                // check for controls
                this.SearchToken.Token = null;
                foreach (DirectoryControl control in response.Controls)
                {
                    if (control is PageResultResponseControl prrc)
                    {
                        this.SearchToken.Token = prrc.Cookie;
                    }
                }

            } while (mode == SearchMode.FindAll && this.SearchToken.IsValid());
            if (!this.SearchToken.IsValid())
            {
                this.SearchToken = null;
            }
        }

        /// <summary>
        /// Initializes a new searcher instance to be used to search a directory server.
        /// </summary>
        /// <param name="searchRoot">The distinguished name of the item where the search should start from.</param>
        /// <param name="connection">The Connection object to use when commiting (read/save) changes.</param>
        /// <param name="propertiesToLoad">A list of propertydefinitions to load on each item found.</param>
        public Searcher(string searchRoot, Connection connection, params IPropertyDefinition[] propertiesToLoad)
            : this(connection, propertiesToLoad)
        {
            this._SearchRoot = searchRoot;
        }

        /// <summary>
        /// Initializes a new searcher instance to be used to search a directory server.
        /// </summary>
        /// <param name="connection">The Connection object to use when commiting (read/save) changes.</param>
        /// <param name="propertiesToLoad">A list of propertydefinitions to load on each item found.</param>
        public Searcher(Connection connection, params IPropertyDefinition[] propertiesToLoad)
        {
            this._Connection = connection;
            this._Result = new List<Item>();
            this._SortKeys = new List<SortKey>();
            this._Scope = SearchScope.Subtree;
            Initialize(propertiesToLoad);
        }

        /// <summary>
        /// Initializes a new searcher instance to be used to continue a previously initiated search.
        /// </summary>
        /// <param name="connection">The Connection object to use when commiting (read/save) changes.</param>
        /// <param name="searchToken">The opaque search token used to continue a previously initiated search.</param>
        public Searcher(Connection connection, SearchToken searchToken)
            : this(connection)
        {
            SearchToken = searchToken;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="propertiesToLoad">The collection of properties which should be loaded, when on search results.</param>
        void Initialize(IEnumerable<IPropertyDefinition> propertiesToLoad)
        {
            this._PropertiesToLoad = new PropertyDefinitionCollection(propertiesToLoad);
        }

        /// <summary>
        /// Executes the search asynchrously and returns ALL items which matches the search criterias.
        /// </summary>
        public void FindAllAsync()
        {
            FindAsync(SearchMode.FindAll, false);
        }

        /// <summary>
        /// Executes the search asynchrously and returns the next page of items found.
        /// </summary>
        public void FindPageAsync()
        {
            FindAsync(SearchMode.FindPage, false);
        }
    }

    public class SearchProgressChangedEventArgs : CancelEventArgs
    {
        private IList<Item> _Items;

        public IList<Item> Items
        {
            [DebuggerStepThrough]
            get { return this._Items; }
        }

        public SearchProgressChangedEventArgs()
        {
        }

        public SearchProgressChangedEventArgs(IList<Item> items)
        {
            this._Items = items;
        }
    }
}

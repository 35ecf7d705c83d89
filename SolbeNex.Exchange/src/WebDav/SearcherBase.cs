#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using SolbeNex.Data;
using SolbeNex.Expressions;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;
using Properties = SolbeNex.Exchange.Properties;

#endregion

namespace SolbeNex.Exchange.WebDav
{
    public abstract class SearcherBase : ObjectBase
    {
        #region Private Fields

        private List<Uri> _AdditionalSearchRoots;
        private Expression _Constraints;
        private string _ConstraintsLiteral;
        private int _CurrentPage;
        private PropertyDefinitionCollection _InternalPropertiesToLoad;
        private string _OrderBy;
        private int _PageSize;
        private IList<IPropertyDefinition> _PropertiesToLoad;
        private SearchScope _Scope;
        private bool _SearchCompleted;
        private PropertyScope _PropertyScope;
        private DateRange _DateRange;

        #endregion

        #region Constructors and Destructors

        // Protected constructor, because this is an abstract base class.
        #region Protected Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="SearcherBase" /> class.
        /// </summary>
        /// <param name="searchRoot">The search root.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="propertiesToLoad">An array of properties to load with the search.</param>
        protected SearcherBase(string searchRoot, Connection connection,
                               params IPropertyDefinition[] propertiesToLoad)
            : base(searchRoot, connection)
        {
            Initialize(propertiesToLoad);
        }

        #endregion

        #region Internal Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="SearcherBase" /> class.
        /// </summary>
        /// <param name="searchRoot">The search root.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="propertiesToLoad">The properties to load with this search.</param>
        internal SearcherBase(Uri searchRoot, Connection connection, IEnumerable<IPropertyDefinition> propertiesToLoad)
            : base(searchRoot, connection)
        {
            Initialize(propertiesToLoad);
        }

        #endregion

        #endregion
        public DateRange DateRange
        {
            get
            {
                return _DateRange;
            }

            set
            {
                _DateRange = value;
            }
        }

        #region Protected Properties

        /// <summary>
        ///     Gets the list of properties holding additional properties to load, set by the derived class.
        /// </summary>
        /// <value>The additional properties to load.</value>
        protected IList<IPropertyDefinition> InternalPropertiesToLoad
        {
            get
            {
                return _InternalPropertiesToLoad;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets the index of the current search window.
        /// </summary>
        /// <value>
        ///     The index of the current search window.
        /// </value>
        public int CurrentPage
        {
            get
            {
                return _CurrentPage;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether the search has retrieved all items.
        /// </summary>
        /// <value><c>true</c> if the search is completed; otherwise, <c>false</c>.</value>
        public bool SearchCompleted
        {
            get
            {
                return _SearchCompleted;
            }
        }

        /// <summary>
        ///     List of additional search roots to scan.
        /// </summary>
        public IList<Uri> AdditionalSearchRoots
        {
            [DebuggerStepThrough]
            get
            {
                return _AdditionalSearchRoots;
            }
        }

        /// <summary>
        ///     Gets or sets the scope of the searcher.
        /// </summary>
        /// <value>The scope.</value>
        public SearchScope Scope
        {
            get
            {
                return _Scope;
            }
            set
            {
                _Scope = value;
            }
        }

        /// <summary>
        /// Gets or sets what properties should be loaded in the searches.
        /// </summary>
        /// <value>A <see cref="PropertyScope" />.</value>
        public PropertyScope PropertyScope
        {
            get
            {
                return _PropertyScope;
            }
            set
            {
                _PropertyScope = value;
            }
        }

        /// <summary>
        ///     Gets or sets the constraints that apply to the search.
        /// </summary>
        /// <value>The constraints for the search.</value>
        public string ConstraintsLiteral
        {
            get
            {
                if (_ConstraintsLiteral == null && _Constraints != null)
                {
                    _ConstraintsLiteral = _Constraints.ToString(new WebDavExpressionFormatter());
                }
                return _ConstraintsLiteral;
            }
            set
            {
                _ConstraintsLiteral = value;
                _Constraints = null;
            }
        }
        public Expression Constraints
        {
            get
            {
                return _Constraints;
            }
            set
            {
                _Constraints = value;
                _ConstraintsLiteral = null;
            }
        }

        /// <summary>
        ///     Gets or sets the 'ORDER BY' clause that applies to the search.
        /// </summary>
        /// <value>The 'ORDER BY' clause for the search.</value>
        public string OrderBy
        {
            get
            {
                return _OrderBy;
            }
            set
            {
                _OrderBy = value;
            }
        }

        /// <summary>
        ///     Gets a list of properties that is loaded in the search.
        /// </summary>
        /// <value>The properties to load.</value>
        public IList<IPropertyDefinition> PropertiesToLoad
        {
            get
            {
                return _PropertiesToLoad;
            }
        }

        /// <summary>
        ///     Gets or sets the size of the page used when searching.
        /// </summary>
        /// <value>The size of the page.</value>
        public int PageSize
        {
            get
            {
                return _PageSize;
            }
            set
            {
                _PageSize = value;
            }
        }

        #endregion

        #region Events

        /// <summary>
        ///     Called when the find operation was completed.
        /// </summary>
        public event AsyncCompletedEventHandler FindCompleted;

        /// <summary>
        ///     Called when the find operation ancounters progress.
        /// </summary>
        public event EventHandler<FindProgressChangedEventArgs> FindProgressChanged;

        #endregion

        #region Public Methods

        private void FindInternal(SearchMode searchMode)
        {
            AsyncOperation op = searchMode == SearchMode.FindAll ? GetFindAllOperation() : GetFindPageOperation();
            op.RunSynchronously();
        }

        /// <summary>
        ///     Gets an operation object the user can run synchronously or asynchronously.
        /// </summary>
        /// <returns>The <see cref="AsyncOperation{FindProgress}" /> object.</returns>
        public virtual AsyncOperation<FindProgress> GetFindPageOperation()
        {
            return new AsyncOperation<FindProgress>("Find", DoFindInternal(SearchMode.FindPage), OperationsTracker,
                                                    false);
        }

        /// <summary>
        ///     Gets an operation object the user can run synchronously or asynchronously.
        /// </summary>
        /// <returns>The <see cref="AsyncOperation{FindProgress}" /> object.</returns>
        public virtual AsyncOperation<FindProgress> GetFindAllOperation()
        {
            return new AsyncOperation<FindProgress>("Find", DoFindInternal(SearchMode.FindAll), OperationsTracker,
                                                    false);
        }

        /// <summary>
        ///     Performs the search operation synchronously.
        /// </summary>
        public void FindAll()
        {
            FindInternal(SearchMode.FindAll);
        }

        /// <summary>
        ///     Performs the search operation synchronously.
        /// </summary>
        public void FindPage()
        {
            FindInternal(SearchMode.FindPage);
        }

        private void FindAsyncInternal(SearchMode searchMode)
        {
            AsyncOperation op = searchMode == SearchMode.FindAll ? GetFindAllOperation() : GetFindPageOperation();

            op.Completed += FindCompleted;
            op.ProgressChanged += FindAsyncProgressChanged;
            op.Run();
        }

        private void FindAsyncProgressChanged(object sender, ProgressStatusChangedEventArgs e)
        {
            var status = (FindProgress) e.Status;
            var args = new FindProgressChangedEventArgs(status.Range, status.Count, e.UserState);
            OnFindProgressChanged(args);
        }

        private void OnFindProgressChanged(FindProgressChangedEventArgs e)
        {
            if (FindProgressChanged != null)
            {
                FindProgressChanged(this, e);
            }
        }

        /// <summary>
        ///     Performs the search operation asynchronously.
        /// </summary>
        public void FindAllAsync()
        {
            FindAsyncInternal(SearchMode.FindAll);
        }

        /// <summary>
        ///     Performs the search operation asynchronously.
        /// </summary>
        public void FindPageAsync()
        {
            FindAsyncInternal(SearchMode.FindPage);
        }

        #endregion

        #region Private Methods

        // This method is used by the synchronous and the asynchonous call. The items received while searching are
        // passed to the derived class via ProcessPartialResult.
        private IEnumerable<OperationAction> DoFindInternal(SearchMode mode)
        {
            if (mode == SearchMode.FindAll || _CurrentPage == 0)
            {
                PrepareNewSearch();
            }

            var settings = new SearchSettings();
            PopulatePropertiesToLoad(settings);

            if (DateRange != null)
            {
                var daterange = Expression.And(Expression.GreaterOrEqual(WellknownProperties.CalendarItem.StartDate, DateRange.StartDate),
                        Expression.SmallerOrEqual(WellknownProperties.CalendarItem.EndDate, DateRange.EndDate));

            if (DateRange.EndDate-DateRange.StartDate > TimeSpan.FromDays((366+366)))
            {
              throw new InvalidOperationException(Properties.Resources.InvalidOperationException_DateRangeToLarge);
            }


                if (ConstraintsLiteral != null)
                {
                    settings.Constraints = string.Format("({0}) AND ({1})", ConstraintsLiteral, daterange.ToString(new WebDavExpressionFormatter()));
                }
                else
                {
                    settings.ConstraintExpression = daterange;
                }
            }
            else
            {
                settings.Constraints = ConstraintsLiteral;
            }

            settings.OrderBy = OrderBy;
            settings.Scope = Scope;
            foreach (Uri uri in AdditionalSearchRoots)
            {
                settings.AdditionalSearchRoots.Add(uri);
            }

            int itemsFound;
            do
            {
                settings.Ranges.Clear();
                settings.Ranges.Add(new Range(_CurrentPage*PageSize, ((_CurrentPage + 1)*PageSize) - 1));

                AsyncOperation<SearchResult> op = Methods.Search(settings);
                yield return new NestedOperation(op);
                itemsFound = op.Result.Items.Count;

                ProcessPartialResult(op.Result.Items);

                yield return
                    new OperationProgress(new FindProgress(
                                              itemsFound > 0
                                                  ? new Range(_CurrentPage*PageSize, (_CurrentPage*PageSize) + itemsFound - 1): new Range(-1, -1)
                                              , op.Result.TotalItems));

                if (settings.Ranges[0].To == op.Result.TotalItems - 1)
                {
                    _SearchCompleted = true;
                    yield break;
                }
                _CurrentPage++;
            } while (mode == SearchMode.FindAll && itemsFound == PageSize);

            _SearchCompleted = itemsFound < PageSize;
        }

        private void PopulatePropertiesToLoad(SearchSettings settings)
        {
            switch (_PropertyScope)
            {
                case PropertyScope.Identification:
                    foreach (var coreProperty in Item.CoreProperties)
                    {
                        settings.PropertiesToLoad.Add(coreProperty);
                    }
                    foreach (IPropertyDefinition p in PropertiesToLoad)
                    {
                        settings.PropertiesToLoad.Add(p);
                    }
                    break;
                case PropertyScope.Default:
                    foreach (IPropertyDefinition p in PropertiesToLoad)
                    {
                        if (!p.Equals(WellknownProperties.Item.HtmlBody) &&
                            !p.Equals(WellknownProperties.Item.TextBody))
                        {
                            settings.PropertiesToLoad.Add(p);
                        }
                    }
                    foreach (IPropertyDefinition p in _InternalPropertiesToLoad)
                    {
                        if (!p.Equals(WellknownProperties.Item.HtmlBody) &&
                            !p.Equals(WellknownProperties.Item.TextBody))
                        {
                            settings.PropertiesToLoad.Add(p);
                        }
                    }
                    break;
                case PropertyScope.All:
                    foreach (IPropertyDefinition p in PropertiesToLoad)
                    {
                        settings.PropertiesToLoad.Add(p);
                    }
                    foreach (IPropertyDefinition p in _InternalPropertiesToLoad)
                    {
                        settings.PropertiesToLoad.Add(p);
                    }
                    break;
            }

            settings.PropertiesToLoad.Add(WellknownProperties.Exchange.PermanentUrl);
        }

        /// <summary>
        ///     When overridden in a derived class, prepares the searcher for the next set of results. May set the searcher window
        ///     to 0.
        /// </summary>
        protected virtual void PrepareNewSearch()
        {
            _CurrentPage = 0;
        }

        /// <summary>
        ///     When implemented in a derived class, processes a partial result retrieved from the WebDAV call.
        /// </summary>
        /// <param name="items">The items retrieved in the current page.</param>
        protected abstract void ProcessPartialResult(IList<SimpleItem> items);

        private void Initialize(IEnumerable<IPropertyDefinition> propertiesToLoad)
        {
            _PageSize = 200;
            _PropertiesToLoad = new PropertyDefinitionCollection(propertiesToLoad);
            _AdditionalSearchRoots = new List<Uri>();
            _InternalPropertiesToLoad = new PropertyDefinitionCollection();
            _PropertyScope = PropertyScope.Default;
        }

        #endregion
    }
}

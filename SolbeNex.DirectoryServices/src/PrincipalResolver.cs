using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using SolbeNex.Data;
using SolbeNex.DirectoryServices.Properties;
using SolbeNex.Threading;

namespace SolbeNex.DirectoryServices
{
    /// <summary>
    /// Finds the principals that match a filter and returns them as typed principals
    /// (<see cref="ActiveDirectoryUser"/>, <see cref="ActiveDirectoryGroup"/>, <see cref="ActiveDirectoryContact"/>).
    /// </summary>
    /// <remarks>
    /// The filter is combined with the object classes of <see cref="ResolveTypes"/>. Without a search
    /// root the whole forest is searched (phantom root). A search token returned in
    /// <see cref="SearchMode.FindPage"/> mode continues the search with the next page.
    /// </remarks>
    public class PrincipalResolver
    {
        private const int PageSize = 100;

        private readonly AsyncOperationTracker _OperationTracker = new AsyncOperationTracker();
        private readonly PropertyDefinitionCollection _PropertiesToLoad = new PropertyDefinitionCollection();
        private readonly Connection _Connection;
        private readonly string _SearchRoot;
        private SearchToken _SearchToken;
        private IList<ActiveDirectoryPrincipal> _SearchResult = new List<ActiveDirectoryPrincipal>();

        /// <summary>
        /// Initializes a new resolver that searches the whole forest.
        /// </summary>
        /// <param name="connection">The connection to the directory.</param>
        public PrincipalResolver(Connection connection)
            : this((string)null, connection)
        {
        }

        /// <summary>
        /// Initializes a new resolver that searches below the specified item.
        /// </summary>
        /// <param name="searchRoot">The distinguished name of the item to search below; null or empty for the whole forest.</param>
        /// <param name="connection">The connection to the directory.</param>
        public PrincipalResolver(string searchRoot, Connection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            this._SearchRoot = searchRoot;
            this._Connection = connection;
            this.ResolveTypes = ResolveTypes.User | ResolveTypes.Contacts | ResolveTypes.Group;
        }

        /// <summary>
        /// Initializes a new resolver that continues a search with its next page.
        /// </summary>
        /// <param name="searchToken">The token returned by the previous search.</param>
        /// <param name="connection">The connection to the directory.</param>
        public PrincipalResolver(SearchToken searchToken, Connection connection)
            : this((string)null, connection)
        {
            this._SearchToken = searchToken;
            this.SearchMode = SearchMode.FindPage;
        }

        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// Gets or sets how the filter is written.
        /// </summary>
        public FilterType FilterType { get; set; }

        /// <summary>
        /// Gets or sets the kinds of principals to find.
        /// </summary>
        public ResolveTypes ResolveTypes { get; set; }

        /// <summary>
        /// Gets or sets whether all principals or the next page of them are found.
        /// </summary>
        public SearchMode SearchMode { get; set; }

        /// <summary>
        /// Gets the list of attributes to load on each principal; an empty list loads all attributes.
        /// </summary>
        public IList<IPropertyDefinition> PropertiesToLoad
        {
            [DebuggerStepThrough]
            get { return this._PropertiesToLoad; }
        }

        /// <summary>
        /// Gets the token that continues the search; null when no more principals are left.
        /// </summary>
        public SearchToken SearchToken
        {
            [DebuggerStepThrough]
            get { return this._SearchToken; }
        }

        /// <summary>
        /// Gets the principals found by the last search.
        /// </summary>
        public IList<ActiveDirectoryPrincipal> SearchResult
        {
            [DebuggerStepThrough]
            get { return this._SearchResult; }
        }

        /// <summary>
        /// Gets an operation that runs the search.
        /// </summary>
        public AsyncOperation GetFindOperation()
        {
            return new AsyncOperation("Find", this.FindInternal(), this._OperationTracker);
        }

        private IEnumerable<OperationAction> FindInternal()
        {
            Searcher searcher;
            if (this._SearchToken == null)
            {
                PropertyDefinitionCollection properties = new PropertyDefinitionCollection(this._PropertiesToLoad);
                if (properties.Count > 0 && !properties.Contains(Constants.Common.ObjectClass))
                {
                    properties.Add(Constants.Common.ObjectClass);
                }

                searcher = new Searcher(this._SearchRoot ?? string.Empty, this._Connection, properties.ToArray())
                {
                    Constraints = this.GetConstraints(),
                    PageSize = PageSize,
                    NamingContextScope = string.IsNullOrEmpty(this._SearchRoot) ? NamingContextScope.IncludeSubDomains : NamingContextScope.None
                };
            }
            else
            {
                searcher = new Searcher(this._Connection, this._SearchToken);
            }

            yield return new NestedOperation(searcher.GetFindOperation(this.SearchMode, false));

            this._SearchToken = searcher.SearchToken;
            this._SearchResult = searcher.SearchResult.Select(item => CreatePrincipal(item) ?? new ActiveDirectoryPrincipal(item)).ToList().AsReadOnly();
        }

        private string GetConstraints()
        {
            if (this.FilterType != FilterType.SimpleLdapFilter)
            {
                throw new NotSupportedException(Resources.InvalidFilterTypeException);
            }

            StringBuilder filter = new StringBuilder("(&");
            if (!string.IsNullOrEmpty(this.Filter))
            {
                filter.Append(this.Filter.StartsWith("(", StringComparison.Ordinal) ? this.Filter : "(" + this.Filter + ")");
            }
            filter.Append("(|");
            if ((this.ResolveTypes & ResolveTypes.User) != 0)
            {
                filter.Append("(objectClass=user)");
            }
            if ((this.ResolveTypes & ResolveTypes.Contacts) != 0)
            {
                filter.Append("(objectClass=contact)");
            }
            if ((this.ResolveTypes & ResolveTypes.Group) != 0)
            {
                filter.Append("(objectClass=group)");
            }
            return filter.Append("))").ToString();
        }

        /// <summary>
        /// Wraps an entry as a group, user or contact by its object classes; null for any other class.
        /// </summary>
        internal static ActiveDirectoryPrincipal CreatePrincipal(Item item)
        {
            IList<string> objectClass = item.Properties.GetMultiValuedPropertyValue(Constants.Common.ObjectClass) ?? Array.Empty<string>();
            if (objectClass.Contains("group"))
            {
                return new ActiveDirectoryGroup(item);
            }
            if (objectClass.Contains("user"))
            {
                return new ActiveDirectoryUser(item);
            }
            if (objectClass.Contains("contact"))
            {
                return new ActiveDirectoryContact(item);
            }
            return null;
        }
    }
}

using System.DirectoryServices.Protocols;
using System.Diagnostics;
using System.Linq;

namespace SolbeNex.DirectoryServices
{
    /// <summary>
    /// An opaque token that continues a paged search, also with another <see cref="Searcher"/>.
    /// </summary>
    /// <remarks>
    /// The token keeps the request of the first page, because every later page must be asked for
    /// with the same base, filter, scope, attributes and controls.
    /// </remarks>
    public class SearchToken
    {
        private readonly int _PageSize;
        private byte[] _Token;
        private SearchRequest _Request;

        /// <summary>
        /// Initializes a new search token for pages of the specified size.
        /// </summary>
        /// <param name="pageSize">The number of items of each page.</param>
        public SearchToken(int pageSize)
        {
            this._PageSize = pageSize;
        }

        /// <summary>
        /// Gets the number of items of each page.
        /// </summary>
        public int PageSize
        {
            [DebuggerStepThrough]
            get { return this._PageSize; }
        }

        /// <summary>
        /// Gets or sets the cookie the server returned with the last page.
        /// </summary>
        public byte[] Token
        {
            [DebuggerStepThrough]
            get { return this._Token; }
            [DebuggerStepThrough]
            set { this._Token = value; }
        }

        /// <summary>
        /// Sets the request of the first page.
        /// </summary>
        internal SearchRequest Request
        {
            set { this._Request = value; }
        }

        /// <summary>
        /// Determines whether the token continues a search, i.e. whether the server returned a cookie.
        /// </summary>
        public bool IsValid()
        {
            return this._Token != null && this._Token.Length > 0;
        }

        /// <summary>
        /// Creates the request of the next page: the base, filter, scope, attributes and controls of the
        /// first page's request; the searcher adds the page control.
        /// </summary>
        internal SearchRequest CreateRequest()
        {
            SearchRequest request = new SearchRequest(this._Request.DistinguishedName, (string)this._Request.Filter,
                this._Request.Scope, this._Request.Attributes.Cast<string>().ToArray());
            request.Controls.AddRange(this._Request.Controls.Cast<DirectoryControl>().Where(control => !(control is PageResultRequestControl)).ToArray());
            return request;
        }
    }
}

/*
 * Base of every object that stands for a resource on the server: it holds the connection and a
 * Methods instance bound to the resource's address, which Methods updates after each request, and
 * a tracker for the object's named operations.
 */
namespace SolbeNex.Exchange.WebDav
{
    using System;

    using SolbeNex.Threading;

    /// <summary>
    /// A resource on the WebDAV server, reached by its address over a connection.
    /// </summary>
    public abstract class ObjectBase
    {
        private readonly Connection _Connection;
        private readonly Methods _Methods;
        private readonly AsyncOperationTracker _OperationsTracker = new AsyncOperationTracker();

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectBase"/> class from a path, which
        /// becomes a full url on the connection's default server unless it is absolute.
        /// </summary>
        /// <param name="path">The path or url of the resource.</param>
        /// <param name="connection">The connection to use.</param>
        protected ObjectBase(string path, Connection connection)
            : this(HttpPathUtility.CreateFullQualifiedUrl(path, connection), connection)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectBase"/> class.
        /// </summary>
        /// <param name="address">The url of the resource.</param>
        /// <param name="connection">The connection to use.</param>
        protected ObjectBase(Uri address, Connection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            _Connection = connection;
            _Methods = new Methods(address, connection);
        }

        /// <summary>
        /// Gets or sets the address of the resource; after a request it is the address that answered.
        /// </summary>
        public Uri Address
        {
            get { return _Methods.Address; }
            set { _Methods.Address = value; }
        }

        /// <summary>
        /// Gets the connection used for all requests.
        /// </summary>
        public Connection Connection
        {
            get { return _Connection; }
        }

        /// <summary>
        /// Gets the WebDAV methods bound to the address of the resource.
        /// </summary>
        public Methods Methods
        {
            get { return _Methods; }
        }

        /// <summary>
        /// Gets the tracker of the operations this object runs.
        /// </summary>
        protected AsyncOperationTracker OperationsTracker
        {
            get { return _OperationsTracker; }
        }
    }
}

using System;

namespace SolbeNex.Exchange
{
    /// <summary>
    /// Describes the Exchange environment a <see cref="Connection"/> works with: where its
    /// services are found.
    /// </summary>
    public class ExchangeEnvironment
    {
        /// <summary>
        /// The path of the Exchange Web Services below a client access server.
        /// </summary>
        public const string WebServicesPath = "/EWS/Exchange.asmx";

        private readonly Connection _Connection;
        private Uri _WebServicesUrl;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExchangeEnvironment"/> class.
        /// </summary>
        /// <param name="connection">The connection that uses the environment.</param>
        public ExchangeEnvironment(Connection connection)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");
            _Connection = connection;
        }

        /// <summary>
        /// Gets or sets the URL of the Exchange Web Services.
        /// </summary>
        public Uri WebServicesUrl
        {
            get { return _WebServicesUrl; }
            set { _WebServicesUrl = value; }
        }

        /// <summary>
        /// Points <see cref="WebServicesUrl"/> at the Exchange Web Services of the given server,
        /// over HTTPS unless the connection's security is <see cref="ConnectionSecurity.None"/>.
        /// </summary>
        /// <param name="server">The name of the server.</param>
        public void SetExchangeWebServicesServer(string server)
        {
            if (String.IsNullOrEmpty(server))
                throw new ArgumentNullException("server");
            string scheme = _Connection.ConnectionSecurity == ConnectionSecurity.None ? Uri.UriSchemeHttp : Uri.UriSchemeHttps;
            _WebServicesUrl = new Uri(scheme + Uri.SchemeDelimiter + server + WebServicesPath);
        }
    }
}

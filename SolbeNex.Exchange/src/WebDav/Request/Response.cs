namespace SolbeNex.Exchange.WebDav.Request
{
    using System;
    using System.Net;
    using System.Xml.XPath;

    /// <summary>
    /// The answer to a WebDAV request: the parsed XML body, if any, the headers and the address that
    /// answered.
    /// </summary>
    public class Response
    {
        private readonly XPathDocument _Content;
        private readonly WebHeaderCollection _Headers;
        private readonly Uri _Address;

        /// <summary>
        /// Initializes a new instance of the <see cref="Response"/> class.
        /// </summary>
        /// <param name="content">The parsed XML body; null if the body was no XML or went to an output stream.</param>
        /// <param name="headers">The response headers.</param>
        /// <param name="address">The address that answered the request.</param>
        public Response(XPathDocument content, WebHeaderCollection headers, Uri address)
        {
            _Content = content;
            _Headers = headers;
            _Address = address;
        }

        /// <summary>
        /// Gets the parsed XML body.
        /// </summary>
        public XPathDocument Content
        {
            get { return _Content; }
        }

        /// <summary>
        /// Gets the response headers.
        /// </summary>
        public WebHeaderCollection Headers
        {
            get { return _Headers; }
        }

        /// <summary>
        /// Gets the address that answered the request.
        /// </summary>
        public Uri Address
        {
            get { return _Address; }
        }
    }
}

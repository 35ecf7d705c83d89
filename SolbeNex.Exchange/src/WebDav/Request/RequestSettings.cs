namespace SolbeNex.Exchange.WebDav.Request
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;

    /// <summary>
    /// Describes one WebDAV request: its address and method, the headers to send, the body and where
    /// the response body goes. <see cref="Request.Create"/> sends it.
    /// </summary>
    public class RequestSettings
    {
        private readonly Uri _Address;
        private readonly string _Method;
        private readonly NameValueCollection _Headers = new NameValueCollection();
        private readonly IList<WebDav.Range> _Ranges = new List<WebDav.Range>();
        private IList<Uri> _AlternateAddresses = new List<Uri>();

        /// <summary>
        /// Initializes a new instance of the <see cref="RequestSettings"/> class.
        /// </summary>
        /// <param name="address">The address the request is sent to.</param>
        /// <param name="method">The HTTP or WebDAV method, e.g. PROPFIND.</param>
        public RequestSettings(Uri address, string method)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }
            _Address = address;
            _Method = method;
        }

        /// <summary>
        /// Gets the address the request is sent to.
        /// </summary>
        public Uri Address
        {
            get { return _Address; }
        }

        /// <summary>
        /// Gets the method of the request.
        /// </summary>
        public string Method
        {
            get { return _Method; }
        }

        /// <summary>
        /// Gets or sets the addresses tried in turn when the server answers 404, 401 or another error.
        /// </summary>
        public IList<Uri> AlternateAddresses
        {
            get { return _AlternateAddresses; }
            set { _AlternateAddresses = value ?? new List<Uri>(); }
        }

        /// <summary>
        /// Gets or sets the content type of the body; a body without one is sent as text/xml.
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// Gets or sets the value of the Depth header; null sends no Depth header.
        /// </summary>
        public string Depth { get; set; }

        /// <summary>
        /// Gets the additional headers of the request.
        /// </summary>
        public NameValueCollection Headers
        {
            get { return _Headers; }
        }

        /// <summary>
        /// Gets or sets the stream the response body is copied to; null keeps it in memory and parses
        /// an XML response.
        /// </summary>
        public Stream OutputStream { get; set; }

        /// <summary>
        /// Gets the row ranges sent in the Range header.
        /// </summary>
        public IList<WebDav.Range> Ranges
        {
            get { return _Ranges; }
        }

        /// <summary>
        /// Gets or sets the body of the request; null sends none.
        /// </summary>
        public Stream Request { get; set; }

        /// <summary>
        /// Gets or sets the value of the Translate header; null sends no Translate header.
        /// </summary>
        public bool? TranslateHeader { get; set; }
    }
}

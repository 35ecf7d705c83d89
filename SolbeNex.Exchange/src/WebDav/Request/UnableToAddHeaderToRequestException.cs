namespace SolbeNex.Exchange.WebDav.Request
{
    using System;

    /// <summary>
    /// Thrown when a custom header of a request can't be added to the HTTP request.
    /// </summary>
    [Serializable]
    public class UnableToAddHeaderToRequestException : Exception
    {
        private readonly string _Header;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnableToAddHeaderToRequestException"/> class.
        /// </summary>
        /// <param name="header">The name of the header.</param>
        /// <param name="message">The message of the exception.</param>
        /// <param name="innerException">The exception that caused this one.</param>
        public UnableToAddHeaderToRequestException(string header, string message, Exception innerException)
            : base(message, innerException)
        {
            _Header = header;
        }

        /// <summary>
        /// Gets the name of the header that could not be added.
        /// </summary>
        public string Header
        {
            get { return _Header; }
        }
    }
}

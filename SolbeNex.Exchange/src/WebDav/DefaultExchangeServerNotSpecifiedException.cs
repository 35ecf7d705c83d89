namespace SolbeNex.Exchange.WebDav {
    using System;

    /// <summary>
    /// Thrown when a relative path is used but the connection names no default Exchange server.
    /// </summary>
    [Serializable]
    public class DefaultExchangeServerNotSpecifiedException : Exception {

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultExchangeServerNotSpecifiedException"/> class.
        /// </summary>
        public DefaultExchangeServerNotSpecifiedException() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultExchangeServerNotSpecifiedException"/> class.
        /// </summary>
        /// <param name="message">The message of the exception.</param>
        public DefaultExchangeServerNotSpecifiedException(string message)
            : base(message) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultExchangeServerNotSpecifiedException"/> class.
        /// </summary>
        /// <param name="message">The message of the exception.</param>
        /// <param name="innerException">The exception that caused this one.</param>
        public DefaultExchangeServerNotSpecifiedException(string message, Exception innerException)
            : base(message, innerException) {
        }
    }
}

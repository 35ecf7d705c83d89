namespace SolbeNex.Exchange.WebDav {
    using System;

    /// <summary>
    /// Thrown when a name for an item or folder is invalid, e.g. contains a slash.
    /// </summary>
    [Serializable]
    public class InvalidNameException : Exception {

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidNameException"/> class.
        /// </summary>
        public InvalidNameException() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidNameException"/> class.
        /// </summary>
        /// <param name="message">The message of the exception.</param>
        public InvalidNameException(string message)
            : base(message) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidNameException"/> class.
        /// </summary>
        /// <param name="message">The message of the exception.</param>
        /// <param name="innerException">The exception that caused this one.</param>
        public InvalidNameException(string message, Exception innerException)
            : base(message, innerException) {
        }
    }
}

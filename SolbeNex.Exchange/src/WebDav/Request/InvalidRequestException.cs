namespace SolbeNex.Exchange.WebDav.Request
{
    using System;

    /// <summary>
    /// Thrown when the server rejects a request as invalid (400) or a request could not be completed.
    /// </summary>
    [Serializable]
    public class InvalidRequestException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidRequestException"/> class.
        /// </summary>
        public InvalidRequestException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidRequestException"/> class.
        /// </summary>
        /// <param name="message">The message of the exception.</param>
        public InvalidRequestException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidRequestException"/> class.
        /// </summary>
        /// <param name="message">The message of the exception.</param>
        /// <param name="innerException">The exception that caused this one.</param>
        public InvalidRequestException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

namespace SolbeNex.Data
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// The exception thrown when a requested property is missing or was not found on the server.
    /// </summary>
    [Serializable]
    public class PropertyNotFoundException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the PropertyNotFoundException class.
        /// </summary>
        public PropertyNotFoundException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PropertyNotFoundException class.
        /// </summary>
        /// <param name="message">The message describing the error.</param>
        public PropertyNotFoundException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PropertyNotFoundException class.
        /// </summary>
        /// <param name="message">The message describing the error.</param>
        /// <param name="inner">The inner exception reference.</param>
        public PropertyNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PropertyNotFoundException class.
        /// </summary>
        /// <param name="info">The Serialization info context.</param>
        /// <param name="context">The Serialization source.</param>
        protected PropertyNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

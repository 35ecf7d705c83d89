namespace SolbeNex.Exchange.WebDav {
    using System;

    /// <summary>
    /// Thrown when an item class that is registered has no Schema attribute.
    /// </summary>
    [Serializable]
    public class SchemaAttributeNotDefinedException : Exception {

        /// <summary>
        /// Initializes a new instance of the <see cref="SchemaAttributeNotDefinedException"/> class.
        /// </summary>
        public SchemaAttributeNotDefinedException() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SchemaAttributeNotDefinedException"/> class.
        /// </summary>
        /// <param name="message">The message of the exception.</param>
        public SchemaAttributeNotDefinedException(string message)
            : base(message) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SchemaAttributeNotDefinedException"/> class.
        /// </summary>
        /// <param name="message">The message of the exception.</param>
        /// <param name="innerException">The exception that caused this one.</param>
        public SchemaAttributeNotDefinedException(string message, Exception innerException)
            : base(message, innerException) {
        }
    }
}

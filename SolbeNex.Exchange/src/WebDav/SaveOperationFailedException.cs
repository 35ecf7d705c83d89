namespace SolbeNex.Exchange.WebDav {
    using System;
    using System.Collections.Generic;

    using SolbeNex.Data;

    /// <summary>
    /// Thrown when the server saved none of the changed properties of an item.
    /// </summary>
    [Serializable]
    public class SaveOperationFailedException : Exception {
        private readonly Dictionary<string, PropertyStatus> _PropertyStatus;

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveOperationFailedException"/> class.
        /// </summary>
        /// <param name="message">The message of the exception.</param>
        /// <param name="propertyStatus">The status the server reported for each property, by name.</param>
        public SaveOperationFailedException(string message, Dictionary<string, PropertyStatus> propertyStatus)
            : base(message) {
            _PropertyStatus = propertyStatus;
        }

        /// <summary>
        /// Gets the status the server reported for each property, by name.
        /// </summary>
        public IDictionary<string, PropertyStatus> PropertyStatus {
            get { return _PropertyStatus; }
        }
    }
}

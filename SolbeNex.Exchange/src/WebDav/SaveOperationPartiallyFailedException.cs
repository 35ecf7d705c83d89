namespace SolbeNex.Exchange.WebDav {
    using System;
    using System.Collections.Generic;

    using SolbeNex.Data;

    /// <summary>
    /// Thrown when the server saved some, but not all, of the changed properties of an item.
    /// </summary>
    [Serializable]
    public class SaveOperationPartiallyFailedException : SaveOperationFailedException {

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveOperationPartiallyFailedException"/> class.
        /// </summary>
        /// <param name="message">The message of the exception.</param>
        /// <param name="propertyStatus">The status the server reported for each property, by name.</param>
        public SaveOperationPartiallyFailedException(string message, Dictionary<string, PropertyStatus> propertyStatus)
            : base(message, propertyStatus) {
        }
    }
}

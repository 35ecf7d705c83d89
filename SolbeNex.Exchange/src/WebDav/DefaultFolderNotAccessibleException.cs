namespace SolbeNex.Exchange.WebDav {
    using System;
    using System.Runtime.Serialization;


    /// <summary>
    /// Wird geworfen, falls ein Standardordner nicht erreichbar ist.
    /// </summary>
    [Serializable]
    public sealed class DefaultFolderNotAccessibleException : Exception {

        /// <summary>
        /// Erstellt eine neue Ausnahmeinstanz.
        /// </summary>
        public DefaultFolderNotAccessibleException()
            : this(Properties.Resources.Default_FolderNotAccessibleException_DefaultMessage) {
        }

        /// <summary>
        /// Erstellt eine neue Ausnahmeinstanz.
        /// </summary>
        /// <param name="message">Die Ausnahmemitteilung.</param>
        public DefaultFolderNotAccessibleException(string message)
            : base(message) {
        }

        /// <summary>
        /// Erstellt eine neue Ausnahmeinstanz.
        /// </summary>
        /// <param name="message">Die Ausnahmemitteilung.</param>
        /// <param name="innerException">Ein optionaler übergeordneter Ausnahmekontext.</param>
        public DefaultFolderNotAccessibleException(string message, Exception innerException)
            : base(message, innerException) {
        }


        /// <summary>
        /// Erstellt eine neue Ausnahmeinstanz.
        /// </summary>
        /// <param name="info">Serialisierungsinformationen.</param>
        /// <param name="context">Der Serialisierungskontext.</param>
        private DefaultFolderNotAccessibleException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }
    }
}

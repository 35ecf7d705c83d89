using System;
using System.Runtime.Serialization;

namespace SolbeNex.Exchange.Extensibility {

	/// <summary>
	/// Wird geworfen, falls eine in Auftrag gegebene Erstellungsoperation einer neuen Exchange-Objektinstanz ungültige
	/// Daten zurückliefert.
	/// </summary>
    [Serializable]
    public sealed class InvalidCreationStrategyResultException : Exception {

		/// <summary>
		/// Erstellt eine neue Ausnahmeinstanz.
		/// </summary>
        public InvalidCreationStrategyResultException() {
        }

		/// <summary>
		/// Erstellt eine neue Ausnahmeinstanz.
		/// </summary>
		/// <param name="message">Die Ausnahmemitteilung.</param>
        public InvalidCreationStrategyResultException(string message)
            : base(message) {
        }

		/// <summary>
		/// Erstellt eine neue Ausnahmeinstanz.
		/// </summary>
		/// <param name="message">Die Ausnahmemitteilung.</param>
		/// <param name="innerException">Ein optionaler übergeordneter Ausnahmekontext.</param>
        public InvalidCreationStrategyResultException(string message, Exception innerException)
            : base(message, innerException) {
        }

		/// <summary>
		/// Erstellt eine neue Ausnahmeinstanz.
		/// </summary>
		/// <param name="info">Serialisierungsinformationen.</param>
		/// <param name="context">Der Serialisierungskontext.</param>
        private InvalidCreationStrategyResultException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }
    }
}

using System;
using System.Runtime.Serialization;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// CLS-compliant Exception that is thrown when a specified address is invalid.
	/// </summary>
	[Serializable()]
	public class InvalidAddressSpecifiedException : System.Exception
	{
		/// <summary>
		/// Creates a new instance of the <see cref="InvalidAddressSpecifiedException"/> class.
		/// </summary>
		public InvalidAddressSpecifiedException() : base()
		{
		}
		/// <summary>
		/// Creates a new instance of the <see cref="InvalidAddressSpecifiedException"/> class.
		/// </summary>
		/// <param name="message">Message.</param>
		public InvalidAddressSpecifiedException(string message) : base(message)
		{
		}
		/// <summary>
		/// Creates a new instance of the <see cref="InvalidAddressSpecifiedException"/> class.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="innerException">Inner exception.</param>
		public InvalidAddressSpecifiedException(string message, Exception innerException) : base(message, innerException)
		{
		}
		/// <summary>
		/// Serialization constructor.
		/// </summary>
		/// <param name="info">SerializationInfo.</param>
		/// <param name="context">StreamingContext.</param>
		protected InvalidAddressSpecifiedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	} //InvalidAddressSpecifiedException
} //Namespace SolbeNex.Exchange

using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// CLS-compliant Exception tgat is thrown when a specified address is <c>null</c>.
	/// </summary>
	[Serializable()]
	public sealed class AddressNullException : InvalidAddressSpecifiedException
	{
		/// <summary>
		/// Creates a new instance of the <see cref="AddressNullException"/> class.
		/// </summary>
		public AddressNullException() : base()
		{
		}
		/// <summary>
		/// Creates a new instance of the <see cref="AddressNullException"/> class.
		/// </summary>
		/// <param name="message">Message.</param>
		public AddressNullException(string message) : base(message)
		{
		}
		/// <summary>
		/// Creates a new instance of the <see cref="AddressNullException"/> class.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="innerException">Inner exception.</param>
		public AddressNullException(string message, Exception innerException) : base(message, innerException)
		{
		}
		/// <summary>
		/// Serialization constructor.
		/// </summary>
		/// <param name="info">SerializationInfo.</param>
		/// <param name="context">StreamingContext.</param>
		private AddressNullException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	} //AddressNullException
} //Namespace SolbeNex.Exchange

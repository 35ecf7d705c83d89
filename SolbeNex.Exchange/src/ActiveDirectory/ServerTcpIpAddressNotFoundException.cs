/*
 * Declares a sealed exception that adds no fields or behaviour of its own. Each public constructor
 * forwards its arguments unchanged to the matching Exception constructor, so the message and any
 * wrapped cause live entirely in the base class. A private constructor rebuilds the object when it
 * is deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace SolbeNex.Exchange.ActiveDirectory
{
	/// <summary>
	/// The exception that is thrown when the TCP/IP address of an Exchange server in the Active Directory could not be found.
	/// </summary>
	[Serializable]
	public sealed class ServerTcpIpAddressNotFoundException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:SolbeNex.Exchange.ActiveDirectory.ServerTcpIpAddressNotFoundException" /> class.
		/// </summary>
		public ServerTcpIpAddressNotFoundException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:SolbeNex.Exchange.ActiveDirectory.ServerTcpIpAddressNotFoundException" /> class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public ServerTcpIpAddressNotFoundException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:SolbeNex.Exchange.ActiveDirectory.ServerTcpIpAddressNotFoundException" /> class with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
		public ServerTcpIpAddressNotFoundException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// The serialization formatter calls this constructor to rebuild the exception, and
		/// base(info, context) restores the message, inner exception and stack trace. It can be
		/// private because the class is sealed, so no subclass needs to chain to it. The class adds
		/// no fields, so it needs no GetObjectData override to round-trip.
		/// </summary>
		private ServerTcpIpAddressNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}

using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// CLS-compliant Exception, thrown when an object is used before it was initialized.
	/// </summary>
	[Serializable()]
	public sealed class NotInitializedException : System.Exception
	{
		/// <summary>
		/// Der neue Ctor.
		/// </summary>
		public NotInitializedException() : base()
		{
		}
		/// <summary>
		/// Der neue Ctor.
		/// </summary>
		/// <param name="message">Meldung.</param>
		public NotInitializedException(string message) : base(message)
		{
		}
		/// <summary>
		/// Der neue Ctor.
		/// </summary>
		/// <param name="message">Meldung.</param>
		/// <param name="innerException">Ursprungsexception.</param>
		public NotInitializedException(string message, Exception innerException) : base(message, innerException)
		{
		}
		/// <summary>
		/// Serialisierungskonstruktor.
		/// </summary>
		/// <param name="info">SerializationInfo.</param>
		/// <param name="context">StreamingContext.</param>
		private NotInitializedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	} //NotInitializedException
} //Namespace SolbeNex.Exchange

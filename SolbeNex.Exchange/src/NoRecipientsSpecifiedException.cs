using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// CLS-compliant Exception, thrown when no recipients were specified.
	/// </summary>
	[Serializable()]
	public sealed class NoRecipientsSpecifiedException : System.Exception
	{
		/// <summary>
		/// Der neue Ctor.
		/// </summary>
		public NoRecipientsSpecifiedException() : base()
		{
		}


		/// <summary>
		/// Der neue Ctor.
		/// </summary>
		/// <param name="message">Meldung.</param>
		public NoRecipientsSpecifiedException(string message) : base(message)
		{
		}


		/// <summary>
		/// Der neue Ctor.
		/// </summary>
		/// <param name="message">Meldung.</param>
		/// <param name="innerException">Ursprungsexception.</param>
		public NoRecipientsSpecifiedException(string message, Exception innerException) : base(message, innerException)
		{
		}
		

		/// <summary>
		/// Serialisierungskonstruktor.
		/// </summary>
		/// <param name="info">SerializationInfo.</param>
		/// <param name="context">StreamingContext.</param>
		private NoRecipientsSpecifiedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		
	} //NoRecipientsSpecifiedException
} //Namespace SolbeNex.Exchange

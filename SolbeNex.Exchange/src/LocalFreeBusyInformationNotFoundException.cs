using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// CLS-compliant Exception, throwen wenn FreeBusyInformation local nicht gefunden wurde.
	/// </summary>
	[Serializable()]
	public sealed class LocalFreeBusyInformationNotFoundException : System.Exception
	{
		/// <summary>
		/// Der neue Ctor.
		/// </summary>
		public LocalFreeBusyInformationNotFoundException() : base()
		{
		}
		/// <summary>
		/// Der neue Ctor.
		/// </summary>
		/// <param name="message">Meldung.</param>
		public LocalFreeBusyInformationNotFoundException(string message) : base(message)
		{
		}
		/// <summary>
		/// Der neue Ctor.
		/// </summary>
		/// <param name="message">Meldung.</param>
		/// <param name="innerException">Ursprungsexception.</param>
		public LocalFreeBusyInformationNotFoundException(string message, Exception innerException) : base(message, innerException)
		{
		}
		/// <summary>
		/// Serialisierungskonstruktor.
		/// </summary>
		/// <param name="info">SerializationInfo.</param>
		/// <param name="context">StreamingContext.</param>
		private LocalFreeBusyInformationNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	} //LocalFreeBusyInformationNotFoundException
} //Namespace SolbeNex.Exchange

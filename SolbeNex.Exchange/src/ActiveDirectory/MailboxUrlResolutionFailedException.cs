using System;
using System.Runtime.Serialization;

namespace SolbeNex.Exchange.ActiveDirectory
{
	/// <summary>
	/// The exception that is thrown when the URL of a mailbox could not be resolved.
	/// </summary>
	[Serializable]
	public sealed class MailboxUrlResolutionFailedException : Exception
	{
		#region Konstruktion

		/// <summary>
		/// Initializes a new instance of the <see cref="MailboxUrlResolutionFailedException"/> class.
		/// </summary>
		public MailboxUrlResolutionFailedException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MailboxUrlResolutionFailedException"/> class
		/// with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public MailboxUrlResolutionFailedException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MailboxUrlResolutionFailedException"/> class
		/// with a specified error message and a reference to the inner exception that is the cause
		/// of this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. If the 
		/// <paramref name="innerException"/> parameter is not a null reference, the current exception 
		/// is raised in a catch block that handles the inner exception.</param>
		public MailboxUrlResolutionFailedException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MailboxUrlResolutionFailedException"/> class
		/// with serialized data.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about
		/// the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about 
		/// the source or destination.</param>
		private MailboxUrlResolutionFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		#endregion
	}
}

using System;
using System.Runtime.Serialization;


namespace SolbeNex.Exchange.WebDav.RecurrenceManagement;

/// <summary>
///   Represents the exception that is thrown when a
///   recurrence pattern is invalid.
/// </summary>
[Serializable]
public sealed class InvalidRecurrencePatternException : Exception
{
	/// <summary>
	///   Initializes a new instance of the <see cref="InvalidRecurrencePatternException"/> class.
	/// </summary>
	public InvalidRecurrencePatternException ()
	{
	}

	/// <summary>
	///   Initializes a new instance of the <see cref="InvalidRecurrencePatternException"/> class.
	/// </summary>
	/// <param name="message">
	///   A message describing the exception.
	/// </param>
	public InvalidRecurrencePatternException (string message) : base (message)
	{
	}

	/// <summary>
	///   Initializes a new instance of the <see cref="InvalidRecurrencePatternException"/> class.
	/// </summary>
	/// <param name="message">
	///   A message describing the exception.
	/// </param>
	/// <param name="innerException">
	///   An exception that caused the current exception.
	/// </param>
	public InvalidRecurrencePatternException (string message, Exception innerException) : base (message, innerException)
	{
	}

#pragma warning disable SYSLIB0051 // Type or member is obsolete
	/// <summary>
	///   Initializes a new instance of the <see cref="InvalidRecurrencePatternException"/> class.
	/// </summary>
	/// <param name="info">
	///   An object that holds the serialized object data.
	/// </param>
	/// <param name="context">
	///   An object that describes the source or destination
	///   of the serialized stream.
	/// </param>
	private InvalidRecurrencePatternException (SerializationInfo info, StreamingContext context) : base (info, context)
	{
	}
#pragma warning restore SYSLIB0051 // Type or member is obsolete
}

namespace SolbeNex.DirectoryServices
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// 	The initialization failed exception.
	/// </summary>
	[Serializable]
	public class InitializationFailedException : Exception
	{
		#region Constructors
			/// <summary>
			/// 	Initializes a new instance of the InitializationFailedException class.
			/// </summary>
			public InitializationFailedException()
			{
			}

			/// <summary>
			/// 	Initializes a new instance of the InitializationFailedException class.
			/// </summary>
			/// <param name="message">The message describing the error.</param>
			public InitializationFailedException(string message) : base(message)
			{
			}

			/// <summary>
			/// 	Initializes a new instance of the InitializationFailedException class.
			/// </summary>
			/// <param name="message">The message describing the error.</param>
			/// <param name="inner">The inner exception reference.</param>
			public InitializationFailedException(string message, Exception inner) : base(message, inner)
			{
			}

			/// <summary>
			/// 	Initializes a new instance of the InitializationFailedException class.
			/// </summary>
			/// <param name="info">The Serialization info context.</param>
			/// <param name="context">The Serialization source.</param>
			protected InitializationFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
			{
			}
		#endregion
	}
}

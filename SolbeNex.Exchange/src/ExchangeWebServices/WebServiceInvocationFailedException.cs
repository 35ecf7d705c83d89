/*
 * Carries an Exchange Web Services response code, which may be null, and an error description kept
 * apart from the exception message. Serialization stores and restores these two fields under the
 * keys "ErrorDescription" and "ErrorCode" in GetObjectData and the private constructor.
 */
using System;
using System.Runtime.Serialization;

using Microsoft.Exchange.WebServices;

namespace SolbeNex.Exchange.ExchangeWebServices
{
	[Serializable]
	public sealed class WebServiceInvocationFailedException : Exception
	{
		private readonly string _ErrorDescription;
		private readonly ResponseCodeType? _ErrorCode;

		public ResponseCodeType? ErrorCode
		{
			get
			{
				return _ErrorCode;
			}
		}

		public string ErrorDescription
		{
			get
			{
				return _ErrorDescription;
			}
		}

		/// <summary>
		/// Leaves both the description and the code null.
		/// </summary>
		public WebServiceInvocationFailedException()
		{
		}

		public WebServiceInvocationFailedException(string errorDescription, ResponseCodeType? errorCode, string message)
			: base(message)
		{
			_ErrorDescription = errorDescription;
			_ErrorCode = errorCode;
		}

		public WebServiceInvocationFailedException(string errorDescription, ResponseCodeType? errorCode, string message, Exception innerException)
			: base(message, innerException)
		{
			_ErrorDescription = errorDescription;
			_ErrorCode = errorCode;
		}

		/// <summary>
		/// Reads the same keys that GetObjectData writes, so the two must be renamed together.
		/// </summary>
		private WebServiceInvocationFailedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_ErrorDescription = info.GetString("ErrorDescription");
			_ErrorCode = (ResponseCodeType?)info.GetValue("ErrorCode", typeof(ResponseCodeType?));
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("ErrorDescription", _ErrorDescription);
			info.AddValue("ErrorCode", _ErrorCode);
		}
	}
}

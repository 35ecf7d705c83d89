/*
 * Supports calls to Exchange Web Services. It builds a service binding for a connection, including
 * any impersonation, and turns folder id strings into distinguished or regular id objects. It also
 * converts SOAP faults and non-success response messages into WebServiceInvocationFailedException,
 * and converts values between strings and typed values. On the wire, dates are UTC XML strings and
 * byte arrays are Base64. Enums are written as their underlying number and read back with
 * Enum.Parse, which accepts numbers as well as names.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;

using SolbeNex.Exchange.Properties;

using Microsoft.Exchange.WebServices;

namespace SolbeNex.Exchange.ExchangeWebServices
{
	internal static class WebServiceHelper
	{
		/// <summary>
		/// Namespace of the ResponseCode and Message elements that ProcessException reads from the
		/// fault detail.
		/// </summary>
		private const string ErrorNamespace = "http://schemas.microsoft.com/exchange/services/2006/errors";

		public static ExchangeServiceBinding GetServiceClient(Connection connection)
		{
			if (connection == null)
			{
				throw new ArgumentNullException("connection");
			}

			ExchangeServiceBinding binding = new ExchangeServiceBinding();
			ImpersonationOptions impersonation = connection.ImpersonationOptions;

			// At most one impersonation form is set, checked in the order SID, principal name,
			// SMTP address; with none of them, ExchangeImpersonation stays unset.
			if (impersonation.SecurityIdentifier is not null)
			{
				binding.ExchangeImpersonation = new ExchangeImpersonationType();
				binding.ExchangeImpersonation.ConnectingSID = new ConnectingSIDType();
				binding.ExchangeImpersonation.ConnectingSID.SID = impersonation.SecurityIdentifier.Value;
			}
			else if (!string.IsNullOrEmpty(impersonation.PrincipalName))
			{
				binding.ExchangeImpersonation = new ExchangeImpersonationType();
				binding.ExchangeImpersonation.ConnectingSID = new ConnectingSIDType();
				binding.ExchangeImpersonation.ConnectingSID.PrincipalName = impersonation.PrincipalName;
			}
			else if (!string.IsNullOrEmpty(impersonation.PrimarySmtpAddress))
			{
				binding.ExchangeImpersonation = new ExchangeImpersonationType();
				binding.ExchangeImpersonation.ConnectingSID = new ConnectingSIDType();
				binding.ExchangeImpersonation.ConnectingSID.PrimarySmtpAddress = impersonation.PrimarySmtpAddress;
			}

			// The URL and credentials always come from the connection, whatever the impersonation.
			binding.Url = connection.Environment.WebServicesUrl.ToString();
			binding.Credentials = connection.Credential;
			return binding;
		}

		public static BaseFolderIdType GetFolderId(string id)
		{
			BaseFolderIdType folderId;
			// A string that parses as a distinguished folder name, such as "inbox", becomes a
			// distinguished id; any other string is passed through as a regular folder id.
			if (!TryConvertToDistinguishedFolderId(id, out folderId))
			{
				FolderIdType regularFolderId = new FolderIdType();
				regularFolderId.Id = id;
				folderId = regularFolderId;
			}
			return folderId;
		}

		private static bool TryConvertToDistinguishedFolderId(string id, out BaseFolderIdType result)
		{
			try
			{
				DistinguishedFolderIdNameType name = Enum<DistinguishedFolderIdNameType>.Parse(id);
				DistinguishedFolderIdType distinguishedId = new DistinguishedFolderIdType();
				distinguishedId.Id = name;
				result = distinguishedId;
				return true;
			}
			catch
			{
				result = null;
				return false;
			}
		}

		public static Exception ProcessException(SoapException ex)
		{
			// Faults with no detail, or with no ResponseCode element, are returned unchanged.
			if (ex.Detail == null)
			{
				return ex;
			}

			XmlNamespaceManager namespaceManager = new XmlNamespaceManager(ex.Detail.OwnerDocument.NameTable);
			namespaceManager.AddNamespace("e", ErrorNamespace);

			XmlElement element = (XmlElement)ex.Detail.SelectSingleNode("e:ResponseCode", namespaceManager);
			if (element == null)
			{
				return ex;
			}

			ResponseCodeType errorCode = Enum<ResponseCodeType>.Parse(element.InnerText);

			element = (XmlElement)ex.Detail.SelectSingleNode("e:Message", namespaceManager);
			string errorMessage = element.InnerText;

			// The original SOAP exception is kept as the inner exception.
			return new WebServiceInvocationFailedException(errorMessage, errorCode,
				string.Format(Resources.WebServiceInvocationFailedException_DefaultText, errorCode, errorMessage), ex);
		}

		public static void EvaluateResponseMessage(ResponseMessageType message)
		{
			// Any other response class, such as a warning or an error, ends in the exception
			// below.
			if (message.ResponseClass == ResponseClassType.Success)
			{
				return;
			}

			// The code counts only when ResponseCodeSpecified is set; otherwise it is null.
			ResponseCodeType? errorCode = message.ResponseCodeSpecified ? (ResponseCodeType?)message.ResponseCode : null;

			StringBuilder description = new StringBuilder();
			description.AppendLine(message.MessageText);

			if (message.ResponseCode == ResponseCodeType.ErrorInvalidExtendedProperty)
			{
				description.AppendLine(Resources.ResponseMessage_InvalidExtendedPropertyDescription);
			}

			// Affected property elements are appended as their XML, each followed by ", ".
			if (message.MessageXml != null && message.MessageXml.Any != null && message.MessageXml.Any.Length != 0)
			{
				description.Append(Resources.WebServiceHelper_ResponseAffectedProperties);
				foreach (XmlElement element in message.MessageXml.Any)
				{
					description.Append(element.OuterXml);
					description.Append(", ");
				}

				// Removes the trailing separator, e.g. "A, B, " becomes "A, B".
				if (description[description.Length - 2] == ',')
				{
					description.Remove(description.Length - 2, 2);
				}
			}

			throw new WebServiceInvocationFailedException(description.ToString(), errorCode,
				string.Format(Resources.WebServiceInvocationFailedException_DefaultText, (object)errorCode ?? "(null)", description));
		}

		public static void EvaluateResponseMessage(BaseResponseMessageType item)
		{
			// Only the first response message is checked; any others are ignored.
			EvaluateResponseMessage(item.ResponseMessages.Items[0]);
		}

		public static T[] ParseValues<T>(object[] items)
		{
			if (items == null)
			{
				// A null array gives an empty result rather than null.
				return new T[0];
			}

			// Each item is cast to string, so a non-string item throws InvalidCastException.
			return Array.ConvertAll(items, input => ParseValue<T>((string)input));
		}

		public static T ParseValue<T>(string item)
		{
			if (string.IsNullOrEmpty(item))
			{
				// Null or empty text gives default(T), e.g. 0 for int and null for int?.
				return default(T);
			}

			// Unwraps Nullable<T>, so int? is parsed like int.
			Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);

			if (type == typeof(byte[]))
			{
				return (T)(object)Convert.FromBase64String(item);
			}
			if (type == typeof(DateTime))
			{
				// The text is read as UTC and then shifted to local time.
				return (T)(object)XmlConvert.ToDateTime(item, XmlDateTimeSerializationMode.Utc).ToLocalTime();
			}
			if (type.IsEnum)
			{
				return (T)Enum.Parse(type, item);
			}

			// Other types use their TypeDescriptor converter with the invariant culture, so "1.5"
			// becomes 1.5 whatever the current culture.
			return (T)TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.InvariantCulture, item);
		}

		public static string SerializeValue(object value)
		{
			object result = value;
			if (result == null)
			{
				return null;
			}

			Type type = Nullable.GetUnderlyingType(value.GetType());
			if (type != null)
			{
				NullableConverter converter = new NullableConverter(value.GetType());
				result = converter.ConvertTo(value, type);
			}
			else
			{
				type = value.GetType();
			}

			if (type.IsEnum)
			{
				// Enums are written as their underlying number, e.g. a member with value 2 becomes
				// "2".
				result = Convert.ChangeType(result, Enum.GetUnderlyingType(type));
				return result.ToString();
			}
			if (type == typeof(DateTime))
			{
				// Dates are shifted to UTC before they are written.
				return XmlConvert.ToString(((DateTime)result).ToUniversalTime(), XmlDateTimeSerializationMode.Utc);
			}
			if (type == typeof(bool))
			{
				// Booleans are written as "1" or "0".
				return (bool)result ? "1" : "0";
			}
			if (type == typeof(byte[]))
			{
				return Convert.ToBase64String((byte[])result);
			}

			// Anything else is formatted with the invariant culture.
			return string.Format(CultureInfo.InvariantCulture, "{0}", result);
		}
	}
}

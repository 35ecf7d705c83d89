// Stand-in for System.Web.Services.Protocols.SoapException, which .NET 10 lacks: the fault the
// Exchange Web Services proxy raises from an End call. The stand-in server raises it for a request it
// cannot read, with the error code and text in Detail as the client reads them (WebServiceHelper).
using System;
using System.Xml;

namespace System.Web.Services.Protocols
{
    /// <summary>A SOAP fault returned by the server.</summary>
    public class SoapException : SystemException
    {
        /// <summary>Creates the fault with its message and its detail element.</summary>
        public SoapException(string message, XmlNode detail)
            : base(message)
        {
            Detail = detail;
        }

        /// <summary>The detail element of the fault; it holds the error code and message.</summary>
        public XmlNode Detail { get; }
    }
}

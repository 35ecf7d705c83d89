/*
 * Signals that an item lacks its security information, and derives from PropertyNotFoundException
 * so handlers for missing properties also catch it.
 */
using SolbeNex.Data;
using System;
using System.Runtime.Serialization;

namespace SolbeNex.Exchange.WebDav
{
    [Serializable]
    public class SecurityInformationMissingException : PropertyNotFoundException
    {
        public SecurityInformationMissingException() { }
        public SecurityInformationMissingException( string message ) : base( message ) { }
        public SecurityInformationMissingException( string message, Exception inner ) : base( message, inner ) { }

        protected SecurityInformationMissingException(
            SerializationInfo info,
            StreamingContext context ) : base( info, context ) { }
    }
}

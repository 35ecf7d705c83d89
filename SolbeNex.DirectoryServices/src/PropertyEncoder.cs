using System;
using System.Collections;
using System.DirectoryServices.Protocols;
using System.Globalization;
using SolbeNex.Data;

namespace SolbeNex.DirectoryServices
{
    /// <summary>
    /// Encodes changed properties as LDAP attribute modifications.
    /// </summary>
    /// <remarks>
    /// Every modification replaces all values of the attribute; a property without a value removes
    /// the attribute. Binary values (byte[], Guid) are sent as they are, other values as strings:
    /// DateTime in the generalized time format, bool as TRUE/FALSE, enumerations as their number.
    /// </remarks>
    internal static class PropertyEncoder
    {
        /// <summary>
        /// Gets the modification that replaces the attribute by the value of a single-valued property.
        /// </summary>
        public static DirectoryAttributeModification GetPropertyModification(Property property)
        {
            object value = property.PropertyValueIsNull ? null : property.GetType().GetProperty("Value").GetValue(property, null);
            return CreateModification(property, value == null ? Array.Empty<object>() : new[] { value });
        }

        /// <summary>
        /// Gets the modification that replaces the attribute by the values of a multi-valued property.
        /// </summary>
        public static DirectoryAttributeModification GetMultivaluedPropertyModification(Property property)
        {
            return CreateModification(property, (IEnumerable)property.GetType().GetProperty("Values").GetValue(property, null) ?? Array.Empty<object>());
        }

        private static DirectoryAttributeModification CreateModification(Property property, IEnumerable values)
        {
            DirectoryAttributeModification modification = new DirectoryAttributeModification
            {
                Name = property.PropertyDefinition.Name,
                Operation = DirectoryAttributeOperation.Replace
            };
            foreach (object value in values)
            {
                object encoded = EncodeValue(value);
                if (encoded is byte[] binary)
                {
                    modification.Add(binary);
                }
                else
                {
                    modification.Add((string)encoded);
                }
            }
            return modification;
        }

        private static object EncodeValue(object value)
        {
            switch (value)
            {
                case byte[] binary:
                    return binary;
                case Guid guid:
                    return guid.ToByteArray();
                case DateTime time:
                    return time.ToUniversalTime().ToString("yyyyMMddHHmmss.0Z", CultureInfo.InvariantCulture);
                case bool flag:
                    return flag ? "TRUE" : "FALSE";
                case Enum enumValue:
                    return Convert.ToInt64(enumValue, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}

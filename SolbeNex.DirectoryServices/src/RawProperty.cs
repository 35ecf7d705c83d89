using System;
using SolbeNex.Data;
using System.DirectoryServices.Protocols;
using System.ComponentModel;

namespace SolbeNex.DirectoryServices
{
    /// <summary>
    /// Represents a modifiable property that is not mapped in any specific way.
    /// </summary>
    public class RawProperty : Property, IPrototypeProperty
    {
        private readonly DirectoryAttribute _Attribute;

        internal RawProperty(DirectoryAttribute attribute) :
            base(new PropertyDefinition<object>(attribute.Name, false))
        {
            _Attribute = attribute;
        }


        /// <summary>
        /// Gets a copy of this property as a single-valued property.
        /// </summary>
        public Property<T> ParseProperty<T>()
        {
            PropertyDefinition<T> definition = new PropertyDefinition<T>(_Attribute.Name, false);

            if (_Attribute.Count == 0)
            {
                // if no value exists we return the property with it's value set to it's default value (empty).
                return new Property<T>(definition);
            }
            else if (typeof(T) == typeof(byte[]))
            {
                // if the propertytype is supposed to be byte[] (not encoded with base64 like string)
                return new Property<T>(definition, (T)(object)_Attribute.GetValues(typeof(byte[]))[0]);
            }
            else if (typeof(T) == typeof(Guid))
            {
                Guid value = new Guid((byte[])_Attribute.GetValues(typeof(byte[]))[0]);
                return (Property<T>)(object)new Property<Guid>(new PropertyDefinition<Guid>(_Attribute.Name, false), value);
            }
            else
            {
                // Get attribute value
                var value = (string)_Attribute.GetValues(typeof(string))[0];
                if (typeof(T) == typeof(string))
                {
                    // If the property-type is equal to string, just return it
                    return new Property<T>(definition, (T)(object)value);
                }
                else
                {
                    // Otherwise, convert the attribute-value into objecttype T.
                    return new Property<T>(definition, (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(value));
                }
            }
        }

        /// <summary>
        /// Gets a copy of this property as a multi-valued property.
        /// </summary>
        public MultiValuedProperty<T> ParseMultiValuedProperty<T>()
        {
            PropertyDefinition<T> definition = new PropertyDefinition<T>(_Attribute.Name, true);

            if (_Attribute.Count == 0)
            {
                // if no value exists we return the property with it's value set to it's default value (empty).
                return new MultiValuedProperty<T>(definition);
            }
            else if (typeof(T) == typeof(byte[]))
            {
                // if the propertytype is supposed to be byte[] (not base64 encoded like strings).
                return new MultiValuedProperty<T>(definition, (T[])(object)_Attribute.GetValues(typeof(byte[])));
            }
            else if (typeof(T) == typeof(Guid))
            {
                // binary identifiers are read from their bytes, like the single-valued property
                return new MultiValuedProperty<T>(definition, (T[])(object)Array.ConvertAll((byte[][])_Attribute.GetValues(typeof(byte[])), value => new Guid(value)));
            }
            else
            {
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
                // Get attribute values
                var values = (string[])_Attribute.GetValues(typeof(string));
                if (typeof(T) == typeof(string))
                {
                    // If the property-type is equal to string, just return it
                    return new MultiValuedProperty<T>(definition, (T[])(object)values);
                }
                else
                {
                    // Otherwise, convert the attribute-values into objecttype T's.
                    T[] converted = Array.ConvertAll(
                        values, input => (T)converter.ConvertFromString(input));
                    return new MultiValuedProperty<T>(definition, converted);
                }
            }
        }
    }
}

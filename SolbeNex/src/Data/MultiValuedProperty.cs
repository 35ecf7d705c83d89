using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using SolbeNex.Exchange.WebDav;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// Represents a property which may have multiple values.
	/// </summary>
	/// <typeparam name="T"> Data type of the values.</typeparam>
	public class MultiValuedProperty<T> : Property
	{
		private PropertyValueCollection<T> _Values;
		/// <summary>
		/// Gets a list containing the values of the property.
		/// </summary>
		public IList<T> Values
		{
			get
			{
				return _Values;
			}
		}

		internal sealed override void Load(XPathNavigator navigator)
		{
         navigator.MoveToChild(XPathNodeType.Element);

         do
         {
            _Values.Add(PropertyEncoder.DecodeValue<T>(navigator.InnerXml));
         }
         while(navigator.MoveToNext(XPathNodeType.Element));
		}

      internal sealed override void SaveTo(XmlWriter writer)
      {
         WriteEncodedStartElementForPropertyName(writer, this);
         // Only Save if there is at least one value
         if (_Values.Count > 0)
         {
            writer.WriteAttributeString("dt", "urn:uuid:c2f41010-65b3-11d1-a29f-00aa00c14882/", "mv." + PropertyEncoder.GetDataType<T>());
   
            foreach (T value in Values)
            {
               writer.WriteElementString("v", "xml:", PropertyEncoder.EncodeValue<T>(value));
            }
         }
         writer.WriteEndElement();
      }

      /// <summary>
    /// Initializes a new instance of the <see cref="MultiValuedProperty<T>"/> class.
    /// </summary>
    /// <param name="ns">Namespace of the new instance.</param>
    /// <param name="localName">Local name of the new instance.</param>
    /// <param name="values">Array the values should be initialized with.</param>
    public MultiValuedProperty(string ns, string localName, T[] values)
      : base(ns, localName)
    {
			_Values = new PropertyValueCollection<T>(this);
      if (values == null)
      {
         return;
      }
			_Values.AddRange(values);
      SetChanged();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MultiValuedProperty<T>"/> class.
    /// </summary>
    /// <param name="fullQualifiedName">Full qualified name of the new instance.</param>
    /// <param name="values">Array the values should be initialized with.</param>
    public MultiValuedProperty(string fullQualifiedName, T[] values)
      : base(fullQualifiedName)
    {
			_Values = new PropertyValueCollection<T>(this);
      if (values == null)
      {
         return;
      }
      _Values.AddRange(values);
      SetChanged();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MultiValuedProperty<T>"/> class.
    /// </summary>
    /// <param name="ns">Namespace of the new instance.</param>
    /// <param name="localName">Local name of the new instance.</param>
    public MultiValuedProperty(string ns, string localName)
      : base(ns, localName)
    {
			_Values = new PropertyValueCollection<T>(this);
      SetChanged();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MultiValuedProperty<T>"/> class.
    /// </summary>
    /// <param name="fullQualifiedName">Full qualified name of the new instance.</param>
    public MultiValuedProperty(string fullQualifiedName)
      : base(fullQualifiedName)
    {
			_Values = new PropertyValueCollection<T>(this);
      SetChanged();
    }

		internal override bool IsPropertyValueNull()
		{
			return Values == null || Values.Count == 0;
		}
   }
}

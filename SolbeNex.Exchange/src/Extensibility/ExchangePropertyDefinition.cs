/*
 * Defines an Exchange property by its WebDAV name and its Exchange Web Services path, both derived
 * from how the property is given:
 * - by a URI, which is the WebDAV name; the EWS path is the unindexed field, if one is given;
 * - by a MAPI property id (tag), named http://schemas.microsoft.com/mapi/proptag/x<id><type>, where
 *   the MAPI type follows from T (0x1000 added when multi-valued); the EWS path is the unindexed
 *   field if given, else the extended field with that tag and type;
 * - by a property set and a long id (lid), named <property set namespace>0x<lid>; the EWS path is the
 *   unindexed field if given, else the extended field of the distinguished property set;
 * - with a dictionary field and a key, whose EWS path is that indexed field.
 * Alternate definitions name the same value under other names: GetValue falls back to them in their
 * order, SetValue writes to all of them.
 */
namespace SolbeNex.Exchange.Extensibility
{
	using System;
	using System.Collections.Generic;

	using Microsoft.Exchange.WebServices;

	using SolbeNex.Data;
	using SolbeNex.Exchange.ExchangeWebServices;

	public class ExchangePropertyDefinition<T> : PropertyDefinition<T>, IExchangePropertyDefinition
	{
		private readonly BasePathToElementType _WebServicesId;
		private readonly List<IExchangePropertyDefinition> _AlternateDefinitions;

		public ExchangePropertyDefinition(string uri, UnindexedFieldURIType? uft = null, bool isMultiValued = false, IEnumerable<IExchangePropertyDefinition> alternateDefinitions = null)
			: this(uri, isMultiValued, uft.HasValue ? new PathToUnindexedFieldType(uft.Value) : null, alternateDefinitions)
		{
		}

		public ExchangePropertyDefinition(int tag, UnindexedFieldURIType? uft = null, bool isMultiValued = false, IEnumerable<IExchangePropertyDefinition> alternateDefinitions = null)
			: this(GetTagName(tag, isMultiValued), isMultiValued, uft.HasValue ? new PathToUnindexedFieldType(uft.Value) : CreateExtendedPath(tag, isMultiValued), alternateDefinitions)
		{
		}

		public ExchangePropertyDefinition(int tag, DictionaryURIType dict, Enum type, bool isMultiValued = false)
			: this(GetTagName(tag, isMultiValued), isMultiValued, new PathToIndexedFieldType(dict, type.ToString()), null)
		{
		}

		public ExchangePropertyDefinition(PropertySet ps, int lid, UnindexedFieldURIType? uft = null, bool isMultiValued = false, IEnumerable<IExchangePropertyDefinition> alternateDefinitions = null)
			: this(GetNamedPropertyName(ps, lid), isMultiValued, uft.HasValue ? new PathToUnindexedFieldType(uft.Value) : CreateExtendedPath(ps, lid, isMultiValued), alternateDefinitions)
		{
		}

		public ExchangePropertyDefinition(PropertySet ps, int lid, DictionaryURIType dict, Enum type, bool isMultiValued = false)
			: this(GetNamedPropertyName(ps, lid), isMultiValued, new PathToIndexedFieldType(dict, type.ToString()), null)
		{
		}

		private ExchangePropertyDefinition(string name, bool isMultiValued, BasePathToElementType webServicesId, IEnumerable<IExchangePropertyDefinition> alternateDefinitions)
			: base(name, isMultiValued)
		{
			_WebServicesId = webServicesId;
			_AlternateDefinitions = alternateDefinitions == null ? new List<IExchangePropertyDefinition>() : new List<IExchangePropertyDefinition>(alternateDefinitions);
		}

		/// <summary>
		/// Gets the path of the property in Exchange Web Services, or null for a WebDAV-only property.
		/// </summary>
		public BasePathToElementType WebServicesId
		{
			get { return _WebServicesId; }
		}

		/// <summary>
		/// Gets the value of the property, or of the first alternate definition present, or the default value.
		/// </summary>
		public virtual T GetValue(PropertyCollection properties)
		{
			if (properties == null)
				throw new ArgumentNullException("properties");

			if (properties.Contains(this))
				return properties.GetPropertyValue(this);
			foreach (IExchangePropertyDefinition alternateDefinition in _AlternateDefinitions)
			{
				PropertyDefinition<T> definition = alternateDefinition as PropertyDefinition<T>;
				if (definition != null && properties.Contains(definition))
					return properties.GetPropertyValue(definition);
			}
			return default(T);
		}

		/// <summary>
		/// Sets the value of the property and of its alternate definitions.
		/// </summary>
		public virtual void SetValue(T value, PropertyCollection properties)
		{
			if (properties == null)
				throw new ArgumentNullException("properties");

			properties.SetPropertyValue(this, value);
			foreach (IExchangePropertyDefinition alternateDefinition in _AlternateDefinitions)
			{
				PropertyDefinition<T> definition = alternateDefinition as PropertyDefinition<T>;
				if (definition != null)
					properties.SetPropertyValue(definition, value);
			}
		}

		/// <summary>
		/// Stores the value(s) of an extended property returned by Exchange Web Services as an unchanged property.
		/// </summary>
		public virtual void Read(ExtendedPropertyType property, PropertyCollection properties)
		{
			if (property == null)
				throw new ArgumentNullException("property");
			if (properties == null)
				throw new ArgumentNullException("properties");

			Property result;
			if (IsMultivalued)
			{
				NonEmptyArrayOfPropertyValuesType values = property.Item as NonEmptyArrayOfPropertyValuesType;
				result = new MultiValuedProperty<T>(this, WebServiceHelper.ParseValues<T>(values == null ? null : values.Items));
			}
			else
			{
				result = new Property<T>(this, WebServiceHelper.ParseValue<T>(property.Item as string));
			}
			result.ResetChanged();
			properties.Add(result);
		}

		/// <summary>
		/// Gets the extended property that writes the current value in Exchange Web Services, or null
		/// when the property is no extended field or has no value.
		/// </summary>
		public virtual ExtendedPropertyType GetExtendedPropertyModification(PropertyCollection properties)
		{
			if (properties == null)
				throw new ArgumentNullException("properties");

			PathToExtendedFieldType path = _WebServicesId as PathToExtendedFieldType;
			if (path == null)
				return null;

			object value;
			if (IsMultivalued)
			{
				IList<T> values = properties.GetMultiValuedPropertyValue(this);
				if (values == null || values.Count == 0)
					return null;
				string[] items = new string[values.Count];
				for (int i = 0; i < items.Length; i++)
					items[i] = WebServiceHelper.SerializeValue(values[i]);
				value = new NonEmptyArrayOfPropertyValuesType { Items = items };
			}
			else
			{
				value = WebServiceHelper.SerializeValue(properties.GetPropertyValue(this));
				if (value == null)
					return null;
			}
			return new ExtendedPropertyType { ExtendedFieldURI = path, Item = value };
		}

		#region Names and paths

		private static string GetTagName(int tag, bool isMultiValued)
		{
			return Namespaces.MapiPropTag + "x" + tag.ToString("x4") + GetMapiType(isMultiValued).ToString("x4");
		}

		private static string GetNamedPropertyName(PropertySet ps, int lid)
		{
			string propertySet;
			switch (ps)
			{
				case PropertySet.Common: propertySet = Namespaces.PropertySets.Common; break;
				case PropertySet.Tasks: propertySet = Namespaces.PropertySets.Tasks; break;
				case PropertySet.Address: propertySet = Namespaces.PropertySets.Address; break;
				case PropertySet.Appointment: propertySet = Namespaces.PropertySets.Appointment; break;
				case PropertySet.Meeting: propertySet = Namespaces.PropertySets.Meeting; break;
				case PropertySet.CalendarAssistant: propertySet = Namespaces.PropertySets.CalendarAssistant; break;
				default: throw new NotSupportedException(string.Format("The property set {0} has no WebDAV namespace.", ps));
			}
			return propertySet + "0x" + lid.ToString("x4");
		}

		private static PathToExtendedFieldType CreateExtendedPath(int tag, bool isMultiValued)
		{
			PathToExtendedFieldType path = new PathToExtendedFieldType();
			path.PropertyTag = "0x" + tag.ToString("x4");
			path.PropertyType = GetWebServicesType(isMultiValued);
			return path;
		}

		private static PathToExtendedFieldType CreateExtendedPath(PropertySet ps, int lid, bool isMultiValued)
		{
			// PropertySet lists the sets in the order of DistinguishedPropertySetType.
			PathToExtendedFieldType path = new PathToExtendedFieldType();
			path.DistinguishedPropertySetId = (DistinguishedPropertySetType)ps;
			path.DistinguishedPropertySetIdSpecified = true;
			path.PropertyId = lid;
			path.PropertyIdSpecified = true;
			path.PropertyType = GetWebServicesType(isMultiValued);
			return path;
		}

		/// <summary>
		/// The MAPI property type of T; e-mail addresses travel as their address string.
		/// </summary>
		private static int GetMapiType(bool isMultiValued)
		{
			Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			int result;
			if (type == typeof(string) || type == typeof(EmailAddress))
				result = 0x001f;
			else if (type == typeof(int) || type == typeof(TimeSpan) || type.IsEnum)
				result = 0x0003;
			else if (type == typeof(bool))
				result = 0x000b;
			else if (type == typeof(long))
				result = 0x0014;
			else if (type == typeof(double))
				result = 0x0005;
			else if (type == typeof(DateTime))
				result = 0x0040;
			else if (type == typeof(byte[]))
				result = 0x0102;
			else
				throw new NotSupportedException(string.Format("The type {0} has no MAPI property type.", typeof(T)));
			return isMultiValued ? result | 0x1000 : result;
		}

		private static MapiPropertyTypeType GetWebServicesType(bool isMultiValued)
		{
			switch (GetMapiType(false))
			{
				case 0x001f: return isMultiValued ? MapiPropertyTypeType.StringArray : MapiPropertyTypeType.String;
				case 0x0003: return isMultiValued ? MapiPropertyTypeType.IntegerArray : MapiPropertyTypeType.Integer;
				case 0x000b: return MapiPropertyTypeType.Boolean;
				case 0x0014: return isMultiValued ? MapiPropertyTypeType.LongArray : MapiPropertyTypeType.Long;
				case 0x0005: return isMultiValued ? MapiPropertyTypeType.DoubleArray : MapiPropertyTypeType.Double;
				case 0x0040: return isMultiValued ? MapiPropertyTypeType.SystemTimeArray : MapiPropertyTypeType.SystemTime;
				default: return isMultiValued ? MapiPropertyTypeType.BinaryArray : MapiPropertyTypeType.Binary;
			}
		}

		#endregion
	}
}

/*
 * Holds the pending property changes for one item, at most one per name, in a dictionary that Set,
 * Append and Remove each overwrite, so the last call for a name wins. Enumerating the collection
 * yields the stored changes. Set with valueSpecified false becomes a removal. The indexed Set
 * builds its key from the field and the index, so each index of one field keeps its own entry.
 */
using Microsoft.Exchange.WebServices;
using System;
using System.Collections;
using System.Collections.Generic;

namespace SolbeNex.Exchange.ExchangeWebServices
{
	public class PropertyModificationCollection : IEnumerable<PropertyModification>
	{
		/// <summary>
		/// Keyed by caller-chosen name, not by property path, so two names for the same path are
		/// kept as two entries.
		/// </summary>
		readonly Dictionary<string, PropertyModification> _Modifications = new Dictionary<string, PropertyModification>();

		IEnumerator<PropertyModification> IEnumerable<PropertyModification>.GetEnumerator()
		{
			return _Modifications.Values.GetEnumerator();
		}

		public IEnumerator GetEnumerator()
		{
			// Delegates to the generic enumerator so both forms yield the same values.
			return ((IEnumerable<PropertyModification>)this).GetEnumerator();
		}

		/// <summary>
		/// The definition's WebServicesId becomes the path; a null definition throws before
		/// anything is stored.
		/// </summary>
		public void Set<ItemType>(string name, bool valueSpecified, object value, Extensibility.IExchangePropertyDefinition propertyDefinition)
			where ItemType : Microsoft.Exchange.WebServices.ItemType, new()
		{
			if (propertyDefinition == null)
			{
				throw new ArgumentNullException("propertyDefinition");
			}

			Set<ItemType>(name, valueSpecified, value, propertyDefinition.WebServicesId, action: null);
		}

		public void Set<ItemType>(string name, bool valueSpecified, object value, UnindexedFieldURIType propertyUri)
			where ItemType : Microsoft.Exchange.WebServices.ItemType, new()
		{
			Set<ItemType>(name, valueSpecified, value, new PathToUnindexedFieldType(propertyUri), action: null);
		}

		void Set<ItemType>(string name, bool valueSpecified, object value, BasePathToElementType propertyUri, Action<ItemType> action)
			where ItemType : Microsoft.Exchange.WebServices.ItemType, new()
		{
			if (!valueSpecified)
			{
				// An unspecified value replaces any pending set or append for this name with a
				// removal.
				Remove(name, propertyUri);
				return;
			}

			_Modifications[name] = new PropertyModification<ItemType>(name, PropertyModificationType.Set, propertyUri, value, action);
		}

		public void Set<T>(bool valueSpecified, DictionaryURIType propertyUri, string index, Action<T> action) where T : ItemType, new()
		{
			// Key is the field's enum text followed by the index, so two indexes of one field do
			// not collide; the value is always null here and only the action is passed on.
			Set<T>(propertyUri.ToString() + index, valueSpecified, value: null, propertyUri: new PathToIndexedFieldType(propertyUri, index), action: action);
		}

		public void Append<T>(string name, object value, BasePathToElementType propertyUri, Action<T> action) where T : ItemType, new()
		{
			_Modifications[name] = new PropertyModification<T>(name, PropertyModificationType.Append, propertyUri, value, action);
		}

		public void Remove(string name, UnindexedFieldURIType propertyUri)
		{
			Remove(name, new PathToUnindexedFieldType(propertyUri));
		}

		public void Remove(string name, BasePathToElementType propertyUri)
		{
			// A removal is stored as an entry rather than by deleting the key, so enumeration
			// still reports it.
			_Modifications[name] = new PropertyModification(name, propertyUri);
		}

		public void Reset()
		{
			// Drops every pending entry, removals included.
			_Modifications.Clear();
		}
	}
}

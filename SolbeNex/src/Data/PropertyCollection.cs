/*
 * Stores an item's properties by full name, compared ordinally and case-insensitively, and keeps a
 * list of names that were removed or cleared. Entries whose load status is NotFound stay stored
 * but count as absent for Contains, the indexers and the TryGet methods, while Count and
 * enumeration still include them. Typed getters cast the stored property, so asking for the wrong
 * value type throws InvalidCastException.
 */
namespace SolbeNex.Exchange
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using Properties;

    public class PropertyCollection : ICollection<Property>
    {
        Dictionary<string, Property> _Properties;

        /// <summary>
        /// Names passed to Remove or Clear, in call order; a later Add of the same full name takes
        /// the name out again.
        /// </summary>
        List<string> _RemovedProperties;

        internal IList<string> RemovedProperties { get { return this._RemovedProperties; } }

        public PropertyCollection()
        {
            _Properties = new Dictionary<string, Property>(StringComparer.OrdinalIgnoreCase);
            _RemovedProperties = new List<String>();
        }

        public void Add(Property item)
        {
            // Adding under an existing full name replaces the old property instead of throwing;
            // case differences count as the same key, so "DAV:DisplayName" replaces
            // "DAV:displayname".
            _Properties[item.FullQualifiedName] = item;
            if (_RemovedProperties.Contains(item.FullQualifiedName))
            {
                _RemovedProperties.Remove(item.FullQualifiedName);
            }
        }

        public void AddRange(IEnumerable<Property> properties)
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            foreach (Property property in properties)
            {
                Add(property);
            }
        }

        public void Add<T>(string ns, string name, T value)
        {
            // The typed value is wrapped in a Property<T> so it can later be fetched with
            // GetProperty<T> of the same T.
            Add(new Property<T>(ns, name, value));
        }

        public void Add<T>(string fullQualifiedName, T value)
        {
            Add(new Property<T>(fullQualifiedName, value));
        }

        public void AddMultiValued<T>(string ns, string name, T[] values)
        {
            Add(new MultiValuedProperty<T>(ns, name, values));
        }

        public void AddMultiValued<T>(string fullQualifiedName, T[] values)
        {
            Add(new MultiValuedProperty<T>(fullQualifiedName, values));
        }
        
        public bool Contains(Property item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            return Contains(item.FullQualifiedName);
        }

        public Boolean Contains(string fullQualifiedName)
        {
            Property property;
            if (!_Properties.TryGetValue(fullQualifiedName, out property))
            {
                return Convert.ToBoolean(false);
            }
            // A stored property with status NotFound is reported as absent, while other non-Ok
            // statuses still count as contained.
            return property.Status != PropertyStatus.NotFound;
        }

        public Boolean Contains(string ns, string localName)
        {
            // The two-part forms join namespace and local name, so ("DAV:", "displayname") looks
            // up "DAV:displayname", the same key FullQualifiedName produces.
            return Contains(ns + localName);
        }

        public void CopyTo(Property[] array, int arrayIndex)
        {
            _Properties.Values.CopyTo(array, arrayIndex);
        }

        public Boolean Remove(Property item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            return Remove(item.FullQualifiedName);
        }

        public Property this[string fullQualifedName]
        {
            get
            {
                // Missing names and NotFound entries both fail here; any other non-Ok status is
                // reported by the switch below, with NotAuthorized raised as
                // UnauthorizedAccessException.
                if (!Contains(fullQualifedName))
                {
                    throw new PropertyNotFoundException("The requested property was not found");
                }
                Property property = _Properties[fullQualifedName];

                if (property.Status != PropertyStatus.Ok)
                {
                    switch (property.Status)
                    {
                        case PropertyStatus.NotAuthorized:
                            throw new UnauthorizedAccessException(String.Format(Resources.UnauthorizedPropertyAcessException, fullQualifedName));
                        case PropertyStatus.NotFound:
                            throw new PropertyNotFoundException(String.Format(Resources.PropertyNotFound, fullQualifedName));
                        default:
                            throw new InvalidOperationException(String.Format(Resources.CannotAccessThePropertyDueToUnknownError, fullQualifedName));
                    }
                }

                return property;
            }
        }

        public Property this[string ns, string localName]
        {
            get { return this[ns + localName]; }
        }

        public Property<T> GetProperty<T>(string ns, string localName)
        {
            // The cast throws InvalidCastException if the stored property is not a Property<T>.
            return (Property<T>)this[ns, localName];
        }

        public Property<T> GetProperty<T>(string fullQualifedName)
        {
            return (Property<T>)this[fullQualifedName];
        }

        public MultiValuedProperty<T> GetMultivaluedProperty<T>(string fullQualifedName)
        {
            return (MultiValuedProperty<T>)this[fullQualifedName];
        }

        public MultiValuedProperty<T> GetMultivaluedProperty<T>(string ns, string localName)
        {
            return (MultiValuedProperty<T>)this[ns, localName];
        }

        public Boolean TryGetProperty<T>(string ns, string localName, out Property<T> property)
        {
            return this.TryGetProperty<T>(ns + localName, out property);
        }

        public Boolean TryGetProperty<T>(string fullQualifiedName, out Property<T> property)
        {
            // Set to null first so every false return leaves the out value null.
            property = null;
            if (!Contains(fullQualifiedName))
            {
                return Convert.ToBoolean(false);
            }
            Property tmp = _Properties[fullQualifiedName];
            // Unlike the indexer, a non-Ok status returns false instead of throwing; a type
            // mismatch still throws on the cast below.
            if (tmp.Status != PropertyStatus.Ok)
            {
                return Convert.ToBoolean(false);
            }
            
            property = (Property<T>)tmp;
            return Convert.ToBoolean(true);
        }

        public Boolean TryGetMultiValuedProperty<T>(string fullQualifiedName, out MultiValuedProperty<T> property)
        {
            property = null;
            if (!Contains(fullQualifiedName))
            {
                return Convert.ToBoolean(false);
            }
            Property tmp = _Properties[fullQualifiedName];
            if (tmp.Status != PropertyStatus.Ok)
            {
                return Convert.ToBoolean(false);
            }

            property = (MultiValuedProperty<T>)tmp;
            return Convert.ToBoolean(true);
        }

        /// <summary>
        /// This overload returns a multi-valued property; the out parameter type alone picks it
        /// over the single-valued form.
        /// </summary>
        public Boolean TryGetProperty<T>(string ns, string localName, out MultiValuedProperty<T> property)
        {
            return this.TryGetMultiValuedProperty<T>(ns + localName, out property);
        }

        public Boolean Remove(string fullQualifiedName)
        {
            // The name is recorded even if nothing is stored under it, and repeated calls record
            // it repeatedly.
            _RemovedProperties.Add(fullQualifiedName);
            return _Properties.Remove(fullQualifiedName);
        }

        public Boolean Remove(string ns, string localName)
        {
            return Remove(ns + localName);
        }

        #region IEnumerable<Property> Members
        IEnumerator<Property> IEnumerable<Property>.GetEnumerator()
        {
            return _Properties.Values.GetEnumerator();
        }

        #endregion

        #region ICollection<Property> Members

        public void Clear()
        {
            // Every current name is recorded as removed before the store is emptied; names already
            // recorded stay.
            this._RemovedProperties.AddRange(this._Properties.Keys);
            this._Properties.Clear();
        }

        public Int32 Count { get { return _Properties.Count; } }

        public Boolean IsReadOnly { get { return Convert.ToBoolean(false); } }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Both enumerators yield all stored properties, including NotFound ones, in dictionary
        /// order.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _Properties.Values.GetEnumerator();
        }

        #endregion
    }
}

/*
 * Stores an item's properties by definition name, compared ordinally and case-insensitively, and
 * keeps a list of definitions that were removed or cleared. Entries whose load status is NotFound
 * stay stored but count as absent for Contains, the indexer and the TryGet methods, while Count and
 * enumeration still include them. Typed getters cast the stored property, so asking for the wrong
 * value type throws InvalidCastException. A stored IPrototypeProperty is replaced by its typed
 * copy the first time it is read with a typed definition.
 */
namespace SolbeNex.Data
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using Properties;

    public class PropertyCollection : Collection<Property>
    {
        /// <summary>
        /// Definitions passed to Remove or Clear, in call order; a later Add of the same name takes
        /// the definition out again.
        /// </summary>
        List<IPropertyDefinition> _RemovedProperties;

        public IList<IPropertyDefinition> RemovedProperties { get { return this._RemovedProperties; } }

        public PropertyCollection()
        {
            _RemovedProperties = new List<IPropertyDefinition>();
        }

        protected override void InsertItem(int index, Property item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // Adding under an existing name replaces the old property instead of throwing; case
            // differences count as the same name, so "DisplayName" replaces "displayname".
            string name = item.PropertyDefinition.Name;
            _RemovedProperties.RemoveAll(definition => string.Equals(definition.Name, name, StringComparison.OrdinalIgnoreCase));
            int existing = FindIndex(item.PropertyDefinition);
            if (existing < 0)
            {
                base.InsertItem(index, item);
            }
            else
            {
                base.SetItem(existing, item);
            }
        }

        protected override void RemoveItem(int index)
        {
            _RemovedProperties.Add(this[index].PropertyDefinition);
            base.RemoveItem(index);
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

        public Boolean Contains(IPropertyDefinition propertyDefinition)
        {
            int index = FindIndex(propertyDefinition);
            if (index < 0)
            {
                return false;
            }
            // A stored property with status NotFound is reported as absent, while other non-Ok
            // statuses still count as contained.
            return this[index].Status != PropertyStatus.NotFound;
        }

        public Property this[IPropertyDefinition propertyDefinition]
        {
            get
            {
                // Missing names and NotFound entries both fail here; any other non-Ok status is
                // reported by the switch below, with NotAuthorized raised as
                // UnauthorizedAccessException.
                if (!Contains(propertyDefinition))
                {
                    throw new PropertyNotFoundException("The requested property was not found");
                }
                Property property = this[FindIndex(propertyDefinition)];

                if (property.Status != PropertyStatus.Ok)
                {
                    switch (property.Status)
                    {
                        case PropertyStatus.NotAuthorized:
                            throw new UnauthorizedAccessException(String.Format(Resources.UnauthorizedPropertyAcessException, propertyDefinition.Name));
                        case PropertyStatus.NotFound:
                            throw new PropertyNotFoundException(String.Format(Resources.PropertyNotFound, propertyDefinition.Name));
                        default:
                            throw new InvalidOperationException(String.Format(Resources.CannotAccessThePropertyDueToUnknownError, propertyDefinition.Name));
                    }
                }

                return property;
            }
        }

        public Property<T> GetProperty<T>(PropertyDefinition<T> propertyDefinition)
        {
            // The cast throws InvalidCastException if the stored property is not a Property<T>.
            return ParseProperty<T>(this[propertyDefinition]);
        }

        public MultiValuedProperty<T> GetMultiValuedProperty<T>(PropertyDefinition<T> propertyDefinition)
        {
            return ParseMultiValuedProperty<T>(this[propertyDefinition]);
        }

        public Boolean TryGetProperty<T>(PropertyDefinition<T> propertyDefinition, out Property<T> property)
        {
            // Set to null first so every false return leaves the out value null.
            property = null;
            if (!Contains(propertyDefinition))
            {
                return false;
            }
            Property tmp = this[FindIndex(propertyDefinition)];
            // Unlike the indexer, a non-Ok status returns false instead of throwing; a type
            // mismatch still throws on the cast below.
            if (tmp.Status != PropertyStatus.Ok)
            {
                return false;
            }
            
            property = ParseProperty<T>(tmp);
            return true;
        }

        public Boolean TryGetMultiValuedProperty<T>(PropertyDefinition<T> propertyDefinition, out MultiValuedProperty<T> property)
        {
            property = null;
            if (!Contains(propertyDefinition))
            {
                return false;
            }
            Property tmp = this[FindIndex(propertyDefinition)];
            if (tmp.Status != PropertyStatus.Ok)
            {
                return false;
            }

            property = ParseMultiValuedProperty<T>(tmp);
            return true;
        }

        /// <summary>
        /// Gets the value of the property, or the default value of <typeparamref name="T"/> when
        /// the property is missing.
        /// </summary>
        public T GetPropertyValue<T>(PropertyDefinition<T> propertyDefinition)
        {
            Property<T> property;
            return TryGetProperty(propertyDefinition, out property) ? property.Value : default(T);
        }

        /// <summary>
        /// Gets the value of a nullable property, or null when the property is missing.
        /// </summary>
        public T? GetPropertyValue<T>(PropertyDefinition<T?> propertyDefinition) where T : struct
        {
            return GetPropertyValue<T?>(propertyDefinition);
        }

        /// <summary>
        /// Gets the value of a nullable property, or <paramref name="defaultValue"/> when the
        /// property is missing or holds no value.
        /// </summary>
        public T? GetPropertyValue<T>(PropertyDefinition<T?> propertyDefinition, T defaultValue) where T : struct
        {
            return GetPropertyValue<T?>(propertyDefinition) ?? defaultValue;
        }

        /// <summary>
        /// Gets the live list of values of a multi-valued property, or null when the property is
        /// missing.
        /// </summary>
        public IList<T> GetMultiValuedPropertyValue<T>(PropertyDefinition<T> propertyDefinition)
        {
            MultiValuedProperty<T> property;
            return TryGetMultiValuedProperty(propertyDefinition, out property) ? property.Values : null;
        }

        /// <summary>
        /// Sets the value of the property, adding the property when it is missing, and marks it
        /// changed.
        /// </summary>
        public void SetPropertyValue<T>(PropertyDefinition<T> propertyDefinition, T value)
        {
            Property<T> property;
            if (TryGetProperty(propertyDefinition, out property))
            {
                property.Value = value;
            }
            else
            {
                Add(new Property<T>(propertyDefinition, value));
            }
        }

        /// <summary>
        /// Adds an empty, unchanged property when none is stored under the definition's name.
        /// </summary>
        public void EnsurePropertyExists<T>(PropertyDefinition<T> propertyDefinition)
        {
            if (!Contains(propertyDefinition))
            {
                Property property = propertyDefinition.IsMultivalued ? new MultiValuedProperty<T>(propertyDefinition) : new Property<T>(propertyDefinition);
                property.ResetChanged();
                Add(property);
            }
        }

        public Boolean Remove(IPropertyDefinition propertyDefinition)
        {
            // The definition is recorded even if nothing is stored under its name, and repeated
            // calls record it repeatedly.
            int index = FindIndex(propertyDefinition);
            if (index < 0)
            {
                _RemovedProperties.Add(propertyDefinition);
                return false;
            }
            RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Records every current definition as removed before the store is emptied; definitions
        /// already recorded stay. Clearing through the base <see cref="Collection{Property}"/>
        /// records nothing.
        /// </summary>
        public new void Clear()
        {
            foreach (Property property in this)
            {
                this._RemovedProperties.Add(property.PropertyDefinition);
            }
            base.Clear();
        }

        private int FindIndex(IPropertyDefinition propertyDefinition)
        {
            for (int i = 0; i < Count; i++)
            {
                if (string.Equals(this[i].PropertyDefinition.Name, propertyDefinition.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        private Property<T> ParseProperty<T>(Property property)
        {
            IPrototypeProperty prototype = property as IPrototypeProperty;
            return (Property<T>)(prototype == null ? property : Replace(property, prototype.ParseProperty<T>()));
        }

        private MultiValuedProperty<T> ParseMultiValuedProperty<T>(Property property)
        {
            IPrototypeProperty prototype = property as IPrototypeProperty;
            return (MultiValuedProperty<T>)(prototype == null ? property : Replace(property, prototype.ParseMultiValuedProperty<T>()));
        }

        /// <summary>
        /// Stores the typed copy in place of the prototype, with the prototype's status and change
        /// flag.
        /// </summary>
        private Property Replace(Property prototype, Property parsed)
        {
            parsed.Status = prototype.Status;
            if (!prototype.HasChanged)
            {
                parsed.ResetChanged();
            }
            base.SetItem(FindIndex(prototype), parsed);
            return parsed;
        }
    }
}

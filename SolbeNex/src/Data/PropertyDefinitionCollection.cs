namespace SolbeNex.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// A list of property definitions, e.g. the properties to load.
    /// </summary>
    public class PropertyDefinitionCollection : List<IPropertyDefinition>
    {
        /// <summary>
        /// Initializes a new, empty instance of the <see cref="PropertyDefinitionCollection"/> class.
        /// </summary>
        public PropertyDefinitionCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyDefinitionCollection"/> class that
        /// holds the specified definitions.
        /// </summary>
        public PropertyDefinitionCollection(IEnumerable<IPropertyDefinition> propertyDefinitions)
            : base(propertyDefinitions)
        {
        }

        /// <summary>
        /// Returns the names of the definitions; an empty collection gives an empty array.
        /// </summary>
        public string[] ToStringArray()
        {
            return this.ConvertAll(definition => definition.Name).ToArray();
        }
    }
}

namespace SolbeNex.Data
{
    using System;

    /// <summary>
    /// Describes a property: its name, the type of its value (of each value, when it is
    /// multi-valued) and whether it holds several values. Definitions are equal when their names
    /// are equal, ignoring case.
    /// </summary>
    public interface IPropertyDefinition
    {
        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the type of the value, or of each value of a multi-valued property.
        /// </summary>
        Type Type { get; }

        /// <summary>
        /// Gets a value indicating whether the property holds several values.
        /// </summary>
        bool IsMultivalued { get; }
    }
}

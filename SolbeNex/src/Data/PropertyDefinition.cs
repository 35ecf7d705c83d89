namespace SolbeNex.Data
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Defines a property by name, value type and whether it holds several values.
    /// </summary>
    /// <typeparam name="T">Data type of the value, or of each value of a multi-valued property.</typeparam>
    public class PropertyDefinition<T> : IPropertyDefinition, IEquatable<IPropertyDefinition>
    {
        private readonly string _Name;
        private readonly bool _IsMultivalued;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyDefinition{T}"/> class.
        /// </summary>
        /// <param name="name">The name of the property.</param>
        /// <param name="isMultivalued">Determines whether the property holds several values.</param>
        public PropertyDefinition(string name, bool isMultivalued)
        {
            this._Name = name;
            this._IsMultivalued = isMultivalued;
        }

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        public string Name
        {
            [DebuggerStepThrough()]
            get { return this._Name; }
        }

        /// <summary>
        /// Gets the type of the value, or of each value of a multi-valued property.
        /// </summary>
        public Type Type
        {
            [DebuggerStepThrough()]
            get { return typeof(T); }
        }

        /// <summary>
        /// Gets a value indicating whether the property holds several values.
        /// </summary>
        public bool IsMultivalued
        {
            [DebuggerStepThrough()]
            get { return this._IsMultivalued; }
        }

        /// <summary>
        /// Determines whether the other definition has the same name, ignoring case.
        /// </summary>
        public bool Equals(IPropertyDefinition other)
        {
            return other != null && string.Equals(this._Name, other.Name, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as IPropertyDefinition);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this._Name);
        }

        public override string ToString()
        {
            return this._Name;
        }
    }
}

namespace SolbeNex.Data
{
    /// <summary>
    /// A property whose value type is not known when it is read; the <see cref="PropertyCollection"/>
    /// replaces it by a typed copy the first time it is accessed with a typed definition.
    /// </summary>
    public interface IPrototypeProperty
    {
        /// <summary>
        /// Gets a copy of this property as a single-valued property.
        /// </summary>
        Property<T> ParseProperty<T>();

        /// <summary>
        /// Gets a copy of this property as a multi-valued property.
        /// </summary>
        MultiValuedProperty<T> ParseMultiValuedProperty<T>();
    }
}

/*
 * Base type of a property: it holds the definition that names and types the property, and tracks
 * a change flag and a load status that starts as Ok. Subclasses override PropertyValueIsNull.
 * Property<T> holds a single value; setting it marks the property changed. The WebDAV XML form of
 * properties is written and read by the WebDAV PropertyEncoder.
 */
namespace SolbeNex.Data
{
    using System;
    using System.Diagnostics;

    public class Property : IPropertyDefinition
    {
        IPropertyDefinition _PropertyDefinition;
        bool _HasChanged;
        PropertyStatus _Status;

        public PropertyStatus Status { get { return _Status; } set { _Status = value; } }

        public override string ToString()
        {
            return this._PropertyDefinition.Name;
        }

        public bool HasChanged { get { return _HasChanged; } }

        public IPropertyDefinition PropertyDefinition { get { return _PropertyDefinition; } }

        Property()
        {
            _Status = PropertyStatus.Ok;
        }

        protected Property(IPropertyDefinition propertyDefinition)
            : this()
        {
            _PropertyDefinition = propertyDefinition;
        }

        public void SetChanged()
        {
            _HasChanged = true;
        }

        public void ResetChanged()
        {
            _HasChanged = false;
        }

        /// <summary>
        /// Gets a value indicating whether the property holds no value; a changed property without
        /// a value is sent as a removal.
        /// </summary>
        public virtual bool PropertyValueIsNull
        {
            get { return false; }
        }

        #region IPropertyDefinition Members

        string IPropertyDefinition.Name { get { return this._PropertyDefinition.Name; } }

        Type IPropertyDefinition.Type { get { return this._PropertyDefinition.Type; } }

        bool IPropertyDefinition.IsMultivalued { get { return this._PropertyDefinition.IsMultivalued; } }

        #endregion
    }

    /// <summary>
    /// Represents a property with a single value.
    /// </summary>
    /// <typeparam name="T">Data type of the value.</typeparam>
    public class Property<T> : Property
    {
        private T _Value;

        /// <summary>
        /// Initializes a new instance of the <see cref="Property{T}"/> class without a value.
        /// </summary>
        /// <param name="propertyDefinition">The definition of the property.</param>
        public Property(PropertyDefinition<T> propertyDefinition)
            : base(propertyDefinition)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Property{T}"/> class with a value, which
        /// counts as a change.
        /// </summary>
        /// <param name="propertyDefinition">The definition of the property.</param>
        /// <param name="value">The value of the property.</param>
        public Property(PropertyDefinition<T> propertyDefinition, T value)
            : base(propertyDefinition)
        {
            this._Value = value;
            SetChanged();
        }

        /// <summary>
        /// Gets or sets the value of the property; setting it marks the property changed.
        /// </summary>
        public T Value
        {
            [DebuggerStepThrough()]
            get { return this._Value; }
            set
            {
                this._Value = value;
                SetChanged();
            }
        }

        public override bool PropertyValueIsNull
        {
            get { return this._Value == null; }
        }
    }
}

using System.Collections.Generic;

namespace SolbeNex.Data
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

      /// <summary>
    /// Initializes a new instance of the <see cref="MultiValuedProperty<T>"/> class.
    /// </summary>
    /// <param name="propertyDefinition">The definition of the new instance.</param>
    /// <param name="values">Array the values should be initialized with.</param>
    public MultiValuedProperty(PropertyDefinition<T> propertyDefinition, T[] values)
      : base(propertyDefinition)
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
    /// <param name="propertyDefinition">The definition of the new instance.</param>
    public MultiValuedProperty(PropertyDefinition<T> propertyDefinition)
      : base(propertyDefinition)
    {
			_Values = new PropertyValueCollection<T>(this);
      SetChanged();
    }

		public override bool PropertyValueIsNull
		{
			get { return Values == null || Values.Count == 0; }
		}
   }
}

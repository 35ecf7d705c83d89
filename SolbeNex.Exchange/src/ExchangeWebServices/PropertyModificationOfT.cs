using System;
using System.Reflection;
using Microsoft.Exchange.WebServices;

namespace SolbeNex.Exchange.ExchangeWebServices
{
    /// <summary>
    /// A property modification of an item whose new value travels in an item of the
    /// web-service type <typeparamref name="T"/> that carries only the modified member.
    /// </summary>
    /// <typeparam name="T">The web-service item type that holds the member.</typeparam>
    internal class PropertyModification<T> : PropertyModification
        where T : ItemType, new()
    {
        #region *** Constructor ***

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">The name of the member of <typeparamref name="T"/>
        /// that receives the value, unless an action is given.</param>
        /// <param name="modification">The modification type.</param>
        /// <param name="propertyUri">The path of the property.</param>
        /// <param name="newValue">The value to set.</param>
        /// <param name="action">Fills the item instead of the named member, e.g.
        /// one entry of an indexed property; may be null.</param>
        public PropertyModification(string name, PropertyModificationType modification,
            BasePathToElementType propertyUri, object newValue, Action<T> action)
            : base(name, modification, propertyUri, newValue)
        {
            _Action = action;
        }   // <-- constructor

        #endregion  // Constructor

        #region *** Fields ***

        private readonly Action<T> _Action;

        #endregion  // Fields

        #region *** Methods ***

        /// <summary>
        /// Creates a new <typeparamref name="T"/> and runs the action on it, or sets
        /// the member named <see cref="PropertyModification.Name"/> to the new value
        /// (a boxed Nullable arrives as its underlying value) and its
        /// "{Name}Specified" flag, if the type has one, to true.
        /// </summary>
        protected override ItemType CreateItem()
        {
            T item = new T();
            if (_Action != null)
            {
                _Action(item);
                return item;
            }

            typeof(T).GetProperty(Name).SetValue(item, NewValue);
            PropertyInfo specified = typeof(T).GetProperty(Name + "Specified");
            if (specified != null)
            {
                specified.SetValue(item, true);
            }
            return item;
        }   // <-- method CreateItem

        #endregion  // Methods
    }   // <-- class PropertyModification<T>
}   // <-- namespace

/*
 * Compares one property of a PropertyCollection against a fixed value of type T, using one of the
 * CompareType operators. The constructor fixes the property definition and copies its name.
 * Evaluate reads the value, or each value of a multi-valued property, and passes it to Matches,
 * which does the equality or ordering test. The explicit interface members expose the value and
 * definition without T. ToIntExpression rewrites an enumeration comparison as an int? one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using SolbeNex.Data;

namespace SolbeNex.Expressions {
    public class CompareExpression<T> : Expression, ICompareExpression, IEnumExpression {
        private PropertyDefinition<T> _PropertyDefinition;
        private string _Name;
        private T _Value;
        private CompareType _CompareType;

        public CompareType CompareType {
            [DebuggerStepThrough()]
            get { return _CompareType; }
            [DebuggerStepThrough()]
            set { _CompareType = value; }
        }

        public T Value {
            [DebuggerStepThrough()]
            get { return _Value; }
            [DebuggerStepThrough()]
            set { _Value = value; }
        }

        public string Name {
            [DebuggerStepThrough()]
            get { return _Name; }
            [DebuggerStepThrough()]
            set { _Name = value; }
        }

        public PropertyDefinition<T> PropertyDefinition {
            [DebuggerStepThrough()]
            get { return _PropertyDefinition; }
        }

        /// <summary>
        /// Builds a single-valued property definition from the name, so Evaluate reads only one
        /// value.
        /// </summary>
        public CompareExpression(string name, CompareType compareType, T value)
            : this(new PropertyDefinition<T>(name, false), compareType, value) {
        }

        public CompareExpression(PropertyDefinition<T> propertyDefinition, CompareType compareType, T value) {
            if (propertyDefinition == null) {
                throw new ArgumentNullException("propertyDefinition");
            }
            this._PropertyDefinition = propertyDefinition;
            // Name starts as the definition's name but has its own setter, so the two can differ
            // later. LdapFormatter writes Name, while Evaluate reads through the definition.
            this._Name = propertyDefinition.Name;
            this._Value = value;
            this.CompareType = compareType;
        }

        /// <summary>
        /// True when the property's value, or one of its values when it is multi-valued, compares
        /// as asked; a missing property has the value default(T). Strings compare ordinally,
        /// ignoring case; arrays compare element by element; null equals only null and is never
        /// greater or smaller.
        /// </summary>
        public override bool Evaluate(PropertyCollection properties) {
            if (properties == null) {
                throw new ArgumentNullException("properties");
            }
            if (!_PropertyDefinition.IsMultivalued) {
                return Matches(properties.GetPropertyValue(_PropertyDefinition));
            }
            // A null list counts as empty, so a multi-valued property with no values never
            // matches, not even for NotEquals.
            IList<T> values = properties.GetMultiValuedPropertyValue(_PropertyDefinition) ?? new T[0];
            foreach (T value in values) {
                if (Matches(value)) {
                    return true;
                }
            }
            return false;
        }

        private bool Matches(T value) {
            string text = value as string;
            // Equality is handled first because it must accept nulls, which the ordering branch
            // below rejects.
            if (CompareType == CompareType.Equals || CompareType == CompareType.NotEquals) {
                // When value is a string but _Value is not, _Value as string is null, so the
                // result is false.
                bool equal = text != null
                    ? string.Equals(text, _Value as string, StringComparison.OrdinalIgnoreCase)
                    : StructuralComparisons.StructuralEqualityComparer.Equals(value, _Value);
                // This turns the equality result around for NotEquals: for values that differ,
                // equal is false, and false == false gives true.
                return equal == (CompareType == CompareType.Equals);
            }
            if (value == null || _Value == null) {
                return false;
            }
            // Comparer<T>.Default throws when T implements neither IComparable<T> nor IComparable.
            // For example, Greater with _Value 3 and value 5 gives order > 0, so the result is
            // true.
            int order = text != null ? string.Compare(text, _Value as string, StringComparison.OrdinalIgnoreCase) : Comparer<T>.Default.Compare(value, _Value);
            switch (CompareType) {
                case CompareType.Greater:
                    return order > 0;
                case CompareType.GreaterOrEqual:
                    return order >= 0;
                case CompareType.Smaller:
                    return order < 0;
                // This branch serves SmallerOrEqual, the only kind left once Equals and NotEquals
                // have returned above.
                default:
                    return order <= 0;
            }
        }

        /// <summary>
        /// Non-generic callers get the value boxed as object and the definition as
        /// IPropertyDefinition.
        /// </summary>
        object ICompareExpression.Value {
            get { return _Value; }
        }

        IPropertyDefinition ICompareExpression.PropertyDefinition {
            get { return _PropertyDefinition; }
        }

        /// <summary>
        /// The same comparison on the enumeration's numeric value, under the same property name.
        /// </summary>
        public CompareExpression<int?> ToIntExpression() {
            // Unwraps Nullable<T>, so a nullable enumeration type also passes the enum check.
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (!type.IsEnum) {
                throw new InvalidOperationException(string.Format("The type {0} is not an enumeration.", typeof(T)));
            }
            // Keeps the multivalued flag. The enum value goes through Convert.ToInt32, and a null
            // value stays null.
            return new CompareExpression<int?>(new PropertyDefinition<int?>(_Name, _PropertyDefinition.IsMultivalued), _CompareType,
                _Value == null ? (int?) null : Convert.ToInt32(_Value));
        }
    }
}

/*
 * Tests whether one typed property lies in a range by rewriting the test as an AND of a lower and
 * an upper comparison. The constructor stores the definition, both bounds and the inclusion flags.
 * Explode builds the two comparisons from them, and Evaluate runs that combined expression, so
 * evaluation and any caller of Explode see the same conditions.
 */
using System;
using System.Diagnostics;
using SolbeNex.Data;

namespace SolbeNex.Expressions {
    /// <summary>
    /// Flags, so the two bits combine: IncludeLower | IncludeUpper (3) makes a closed range and
    /// None an open one.
    /// </summary>
    [Flags]
    public enum BoundaryInclusion {
        None = 0,
        IncludeLower = 1,
        IncludeUpper = 2
    }

    /// <summary>
    /// Tests whether a property lies between two values; <see cref="BoundaryInclusion"/> tells
    /// whether each boundary belongs to the range.
    /// </summary>
    public class BetweenExpression<T> : Expression, IBetweenExpression {
        private PropertyDefinition<T> _PropertyDefinition;
        private T _Value;
        private T _UpperValue;
        private BoundaryInclusion _BoundaryInclusion;

        public PropertyDefinition<T> PropertyDefinition {
            [DebuggerStepThrough()]
            get { return _PropertyDefinition; }
        }

        public T Value {
            [DebuggerStepThrough()]
            get { return _Value; }
        }

        public T UpperValue {
            [DebuggerStepThrough()]
            get { return _UpperValue; }
        }

        public BoundaryInclusion BoundaryInclusion {
            [DebuggerStepThrough()]
            get { return _BoundaryInclusion; }
        }

        public BetweenExpression(PropertyDefinition<T> propertyDefinition, T value, T upperValue, BoundaryInclusion boundaryInclusion) {
            // Only the definition is required; the bounds are stored as given, with no check for
            // null values or of their order.
            if (propertyDefinition == null) {
                throw new ArgumentNullException("propertyDefinition");
            }
            this._PropertyDefinition = propertyDefinition;
            this._Value = value;
            this._UpperValue = upperValue;
            this._BoundaryInclusion = boundaryInclusion;
        }

        public Expression Explode() {
            // Each bit is tested on its own; for example, with IncludeLower only (1), lower
            // becomes GreaterOrEqual on Value and upper becomes Smaller on UpperValue, meaning
            // Value <= x < UpperValue.
            Expression lower = (_BoundaryInclusion & BoundaryInclusion.IncludeLower) == BoundaryInclusion.IncludeLower
                ? GreaterOrEqual(_PropertyDefinition, _Value) : Greater(_PropertyDefinition, _Value);
            Expression upper = (_BoundaryInclusion & BoundaryInclusion.IncludeUpper) == BoundaryInclusion.IncludeUpper
                ? SmallerOrEqual(_PropertyDefinition, _UpperValue) : Smaller(_PropertyDefinition, _UpperValue);
            return And(lower, upper);
        }

        public override bool Evaluate(PropertyCollection properties) {
            // A new exploded expression is built on each call.
            return Explode().Evaluate(properties);
        }
    }
}

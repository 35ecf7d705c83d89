/*
 * Base of the expression tree. Each node decides through Evaluate whether a PropertyCollection
 * satisfies it. ToString hands the node to a formatter, which turns the whole tree into text. The
 * static factories build And, Or and Not nodes, and comparison nodes from either a property name
 * or a PropertyDefinition<T>. Or is how outside code reaches OrExpression, which is internal to
 * this assembly.
 */
using System;
using SolbeNex.Data;

namespace SolbeNex.Expressions {
    public abstract class Expression {
        /// <summary>
        /// This overload does not override object.ToString; the formatter alone decides the text. A
        /// null formatter throws before any formatting starts.
        /// </summary>
        public string ToString(IExpressionFormatter formatter) {
            if (formatter == null) {
                throw new ArgumentNullException("formatter");
            }
            return formatter.FormatExpression(this);
        }

        /// <summary>
        /// Tells whether the given property values satisfy this expression.
        /// </summary>
        public abstract bool Evaluate(PropertyCollection properties);

        /// <summary>
        /// The children keep the given order, which is also the order in which evaluation stops
        /// early.
        /// </summary>
        public static Expression And(params Expression[] expressions) {
            return new AndExpression(expressions);
        }

        public static Expression Or(params Expression[] expressions) {
            return new OrExpression(expressions);
        }

        public static Expression Not(Expression expression) {
            return new NotExpression(expression);
        }

        /// <summary>
        /// The name overloads build a single-valued definition, so a multi-valued property needs
        /// the PropertyDefinition&lt;T&gt; overloads below.
        /// </summary>
        public static Expression Equals<T>(string name, T value) {
            return new CompareExpression<T>(name, CompareType.Equals, value);
        }

        public static Expression NotEquals<T>(string name, T value) {
            return new CompareExpression<T>(name, CompareType.NotEquals, value);
        }

        public static Expression Smaller<T>(string name, T value) {
            return new CompareExpression<T>(name, CompareType.Smaller, value);
        }

        public static Expression SmallerOrEqual<T>(string name, T value) {
            return new CompareExpression<T>(name, CompareType.SmallerOrEqual, value);
        }

        public static Expression Greater<T>(string name, T value) {
            return new CompareExpression<T>(name, CompareType.Greater, value);
        }

        public static Expression GreaterOrEqual<T>(string name, T value) {
            return new CompareExpression<T>(name, CompareType.GreaterOrEqual, value);
        }

        /// <summary>
        /// These overloads keep the caller's definition, including its multivalued flag. A null
        /// definition throws ArgumentNullException from the CompareExpression constructor.
        /// </summary>
        public static Expression Equals<T>(PropertyDefinition<T> propertyDefinition, T value) {
            return new CompareExpression<T>(propertyDefinition, CompareType.Equals, value);
        }

        public static Expression NotEquals<T>(PropertyDefinition<T> propertyDefinition, T value) {
            return new CompareExpression<T>(propertyDefinition, CompareType.NotEquals, value);
        }

        public static Expression Smaller<T>(PropertyDefinition<T> propertyDefinition, T value) {
            return new CompareExpression<T>(propertyDefinition, CompareType.Smaller, value);
        }

        public static Expression SmallerOrEqual<T>(PropertyDefinition<T> propertyDefinition, T value) {
            return new CompareExpression<T>(propertyDefinition, CompareType.SmallerOrEqual, value);
        }

        public static Expression Greater<T>(PropertyDefinition<T> propertyDefinition, T value) {
            return new CompareExpression<T>(propertyDefinition, CompareType.Greater, value);
        }

        public static Expression GreaterOrEqual<T>(PropertyDefinition<T> propertyDefinition, T value) {
            return new CompareExpression<T>(propertyDefinition, CompareType.GreaterOrEqual, value);
        }
    }
}

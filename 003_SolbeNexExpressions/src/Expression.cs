using System;

namespace SolbeNex.Expressions {
    public abstract class Expression {
        public string ToString(IExpressionFormatter formatter) {
            if (formatter == null) {
                throw new ArgumentNullException("formatter");
            }
            return formatter.FormatExpression(this);
        }

        public static Expression And(params Expression[] expressions) {
            return new AndExpression(expressions);
        }

        public static Expression Or(params Expression[] expressions) {
            return new OrExpression(expressions);
        }

        public static Expression Not(Expression expression) {
            return new NotExpression(expression);
        }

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
    }
}

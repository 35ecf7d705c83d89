/*
 * Logical disjunction over child expressions. It returns true at the first child that holds,
 * leaving later children unevaluated.
 */
using System.Collections.Generic;
using SolbeNex.Data;

namespace SolbeNex.Expressions {
    internal class OrExpression : OperatorExpression {
        public OrExpression(params Expression[] expressions)
            : this((IEnumerable<Expression>) expressions) {
        }

        public OrExpression(IEnumerable<Expression> expressions)
            : base(expressions) {
        }

        public override bool Evaluate(PropertyCollection properties) {
            foreach (Expression expression in Expressions) {
                if (expression.Evaluate(properties)) {
                    return true;
                }
            }
            // With no children the result is false, the opposite of an empty AndExpression.
            return false;
        }
    }
}

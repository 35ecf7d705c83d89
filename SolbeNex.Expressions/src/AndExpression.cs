/*
 * Logical conjunction over child expressions. Evaluation stops at the first child that is false,
 * so later children are never evaluated.
 */
using System.Collections.Generic;
using SolbeNex.Data;

namespace SolbeNex.Expressions {
    public class AndExpression : OperatorExpression {
        public AndExpression(params Expression[] expressions)
            : this((IEnumerable<Expression>) expressions) {
        }

        public AndExpression(IEnumerable<Expression> expressions)
            : base(expressions) {
        }

        public override bool Evaluate(PropertyCollection properties) {
            foreach (Expression expression in Expressions) {
                if (!expression.Evaluate(properties)) {
                    return false;
                }
            }
            // An empty list of children yields true.
            return true;
        }
    }
}

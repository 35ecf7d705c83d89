/*
 * Negates its one child, which is held as the sole entry of the base list and read back at index
 * 0.
 */
using SolbeNex.Data;

namespace SolbeNex.Expressions {
    public class NotExpression : OperatorExpression {
        public NotExpression(Expression expression)
            : base(new Expression[] { expression }) {
        }

        public override bool Evaluate(PropertyCollection properties) {
            return !Expressions[0].Evaluate(properties);
        }
    }
}

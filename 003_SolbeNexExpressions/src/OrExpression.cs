using System.Collections.Generic;

namespace SolbeNex.Expressions {
    internal class OrExpression : OperatorExpression {
        public OrExpression(params Expression[] expressions)
            : this((IEnumerable<Expression>) expressions) {
        }

        public OrExpression(IEnumerable<Expression> expressions)
            : base(expressions) {
        }
    }
}

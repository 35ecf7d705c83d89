using System.Collections.Generic;

namespace SolbeNex.Expressions {
    public class AndExpression : OperatorExpression {
        public AndExpression(params Expression[] expressions)
            : this((IEnumerable<Expression>) expressions) {
        }

        public AndExpression(IEnumerable<Expression> expressions)
            : base(expressions) {
        }
    }
}

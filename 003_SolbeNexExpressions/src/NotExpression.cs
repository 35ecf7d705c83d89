namespace SolbeNex.Expressions {
    public class NotExpression : OperatorExpression {
        public NotExpression(Expression expression)
            : base(new Expression[] { expression }) {
        }
    }
}

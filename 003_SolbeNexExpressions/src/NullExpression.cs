namespace SolbeNex.Expressions {
    public class NullExpression : Expression {
    }
}

/*
 * Turns an expression tree into text, such as an LDAP filter.
 */
namespace SolbeNex.Expressions {
    public interface IExpressionFormatter {
        string FormatExpression(Expression expression);
    }
}

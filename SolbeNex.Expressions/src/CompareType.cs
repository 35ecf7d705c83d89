/*
 * The operators a CompareExpression can apply to a property value.
 */
namespace SolbeNex.Expressions {
    public enum CompareType {
        Equals,
        NotEquals,
        Greater,
        GreaterOrEqual,
        Smaller,
        SmallerOrEqual
    }
}

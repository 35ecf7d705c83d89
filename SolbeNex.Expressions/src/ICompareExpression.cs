using SolbeNex.Data;

namespace SolbeNex.Expressions {
    /// <summary>
    /// A comparison of one property with a value, whatever the value's type.
    /// </summary>
    public interface ICompareExpression {
        CompareType CompareType { get; }
        object Value { get; }
        IPropertyDefinition PropertyDefinition { get; }
    }

    /// <summary>
    /// An expression that can be written as two comparisons joined by AND.
    /// </summary>
    public interface IBetweenExpression {
        Expression Explode();
    }

    /// <summary>
    /// A comparison whose value is an enumeration, for formatters that take numbers only.
    /// </summary>
    public interface IEnumExpression {
        CompareExpression<int?> ToIntExpression();
    }
}

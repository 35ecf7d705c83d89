/*
 * Tests the expression layer without a server: formatting an expression tree as an LDAP filter,
 * and evaluating trees directly against a PropertyCollection.
 */
using System;
using SolbeNex.Data;
using SolbeNex.Expressions;
using Xunit;

namespace SolbeNex.Tests {
    public class ExpressionTests {
        [Fact]
        public void LdapFormatterFormatsAndEscapesAFilter() {
            Expression expression = Expression.And(
                Expression.Or(Expression.Equals("cn", @"a\b*(c)" + "\0"), Expression.NotEquals("sn", "x")),
                Expression.Not(Expression.GreaterOrEqual("uSNChanged", 5)),
                Expression.Equals("objectGUID", new byte[] { 0x0A, 0xFF }), Expression.Greater("sn", "Cid"), Expression.Smaller("cn", "Z"));
            // Backslash, asterisk, parentheses and NUL are escaped as a backslash plus two hex
            // digits, and a byte array as one escape per byte. Greater and Smaller become the
            // negated <= and >=, and NotEquals becomes a negated equality.
            string expected = @"(&(|(cn=a\5cb\2a\28c\29\00)(!(sn=x)))(!(uSNChanged>=5))(objectGUID=\0A\FF)(!(sn<=Cid))(!(cn>=Z)))";
            Assert.Equal(expected, new LdapFormatter().FormatExpression(expression));
            Assert.Equal(expected, expression.ToString(new LdapFormatter()));
            // ToString with a null formatter throws ArgumentNullException instead of falling back
            // to a default format.
            Assert.Throws<ArgumentNullException>(() => expression.ToString(null));
        }

        [Fact]
        public void EvaluateComparesPropertyValues() {
            PropertyDefinition<string> messageClass = new PropertyDefinition<string>("messageclass", false);
            PropertyDefinition<int?> size = new PropertyDefinition<int?>("size", false);
            PropertyDefinition<string> categories = new PropertyDefinition<string>("categories", true);
            PropertyCollection properties = new PropertyCollection();
            properties.Add(new Property<string>(messageClass, "IPM.Note"));
            properties.Add(new Property<int?>(size, 10));
            properties.Add(new MultiValuedProperty<string>(categories, new[] { "a", "b" }));

            // String equality ignores case. A multi-valued property equals a value when any of its
            // values does, so categories a and b match "b".
            Assert.True(Expression.And(Expression.Equals(messageClass, "ipm.note"), Expression.Greater(size, 5), Expression.Equals(categories, "b")).Evaluate(properties));
            Assert.False(Expression.Or(Expression.NotEquals(messageClass, "IPM.Note"), Expression.Not(Expression.SmallerOrEqual(size, 10))).Evaluate(properties));
            // A missing property counts as null, so equality with null is true and Greater than 0
            // is false.
            Assert.True(Expression.Equals(new PropertyDefinition<string>("missing", false), null).Evaluate(properties));
            Assert.False(Expression.Greater(new PropertyDefinition<int?>("missing", false), 0).Evaluate(properties));
            // Size is 10 and the bounds are 10 to 20. IncludeLower keeps the value 10, while
            // IncludeUpper leaves it out.
            Assert.True(new BetweenExpression<int?>(size, 10, 20, BoundaryInclusion.IncludeLower).Evaluate(properties));
            Assert.False(new BetweenExpression<int?>(size, 10, 20, BoundaryInclusion.IncludeUpper).Evaluate(properties));
            // In Like, % matches any run of characters and _ matches exactly one, with case
            // ignored. "IPM._" fails because "Note" is four characters.
            Assert.True(new LikeExpression(messageClass, "ipm.%").Evaluate(properties));
            Assert.False(new LikeExpression(messageClass, "IPM._").Evaluate(properties));
        }
    }
}

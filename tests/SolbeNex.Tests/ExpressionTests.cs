using System;
using SolbeNex.Expressions;
using Xunit;

namespace SolbeNex.Tests {
    public class ExpressionTests {
        [Fact]
        public void LdapFormatterFormatsAndEscapesAFilter() {
            Expression expression = Expression.And(
                Expression.Or(Expression.Equals("cn", @"a\b*(c)" + "\0"), Expression.NotEquals("sn", "x")),
                Expression.Not(Expression.GreaterOrEqual("uSNChanged", 5)),
                Expression.Equals("objectGUID", new byte[] { 0x0A, 0xFF }));
            string expected = @"(&(|(cn=a\5cb\2a\28c\29\00)(!(sn=x)))(!(uSNChanged>=5))(objectGUID=\0A\FF))";
            Assert.Equal(expected, new LdapFormatter().FormatExpression(expression));
            Assert.Equal(expected, expression.ToString(new LdapFormatter()));
            Assert.Throws<ArgumentNullException>(() => expression.ToString(null));
        }
    }
}

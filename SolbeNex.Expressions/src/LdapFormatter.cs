/*
 * Renders an expression tree as an LDAP search filter string. FormatExpression walks the tree
 * depth-first through FormatExpressionInternal. Each And, Or or Not node is written as a
 * parenthesised prefix operator around its children. Each comparison goes through FormatAs, which
 * is tried for a fixed list of value types in turn. NullExpression, and comparisons whose T is not
 * in that list, add nothing to the output.
 */
using System;
using System.Linq;
using System.Text;

namespace SolbeNex.Expressions {
    public class LdapFormatter : IExpressionFormatter {
        #region IExpressionFormatter Members

        public string FormatExpression(Expression expression) {
            StringBuilder sb = new StringBuilder();
            this.FormatExpressionInternal(expression, sb);
            return sb.ToString();

        }

        #endregion

        private void FormatExpressionInternal(Expression expression, StringBuilder sb) {
            // A NullExpression child simply disappears, so And(Equals("cn", "x"), new
            // NullExpression()) gives (&(cn=x)).
            if (expression is NullExpression) {
                return;
            }
            OperatorExpression operatorExpression = expression as OperatorExpression;
            if (operatorExpression != null) {
                // Prefix notation: And(Equals("a", 1), Equals("b", 2)) becomes (&(a=1)(b=2)), and
                // Not wraps its single child as (!(a=1)).
                sb.Append("(");
                if (operatorExpression is AndExpression) {
                    sb.Append("&");
                } else if (operatorExpression is OrExpression) {
                    sb.Append("|");
                } else if (operatorExpression is NotExpression) {
                    sb.Append("!");
                }
                foreach (Expression exp in operatorExpression.Expressions) {
                    this.FormatExpressionInternal(exp, sb);
                }
                sb.Append(")");
                return;
            }
            // FormatAs matches only when the runtime type is exactly CompareExpression<T>, so each
            // value type needs its own call. An int? comparison from ToIntExpression matches none
            // of these and writes nothing.
            if (this.FormatAs<string>(expression, sb)) {
                return;
            }
            if (this.FormatAs<Int32>(expression, sb)) {
                return;
            }
            if (this.FormatAs<byte[]>(expression, sb)) {
                return;
            }
            if (this.FormatAs<Guid>(expression, sb)) {
                return;
            }
            if (this.FormatAs<float>(expression, sb)) {
                return;
            }
            if (this.FormatAs<long>(expression, sb)) {
                return;
            }
            if (this.FormatAs<DateTime>(expression, sb)) {
                return;
            }
            if (this.FormatAs<double>(expression, sb)) {
                return;
            }
        }

        private bool FormatAs<T>(Expression expression, StringBuilder sb) {
            CompareExpression<T> compareExpression = expression as CompareExpression<T>;
            if (compareExpression == null) {
                return false;
            }
            sb.Append("(");
            // LDAP has no > and <: Greater is written as not smaller-or-equal, Smaller as not greater-or-equal
            bool negated = compareExpression.CompareType == CompareType.NotEquals || compareExpression.CompareType == CompareType.Greater || compareExpression.CompareType == CompareType.Smaller;
            if (negated) {
                sb.Append("!(");
            }
            sb.Append(compareExpression.Name);
            switch (compareExpression.CompareType) {
                case CompareType.Equals:
                case CompareType.NotEquals:
                    sb.Append("=");
                    break;
                case CompareType.Greater:
                    sb.Append("<=");
                    break;
                case CompareType.GreaterOrEqual:
                    sb.Append(">=");
                    break;
                case CompareType.Smaller:
                    sb.Append(">=");
                    break;
                case CompareType.SmallerOrEqual:
                    sb.Append("<=");
                    break;
            }
            // byte[] values are written as escaped hex octets, since ToString would give only the
            // type name.
            if (typeof(T) == typeof(byte[])) {
                sb.Append(this.ConvertByteArrayToOctetString((byte[]) (object) compareExpression.Value));
            } else {
                // Other values use their ToString text with LDAP special characters escaped, so
                // a*b is written a\2ab.
                sb.Append(EscapeFilterValue(compareExpression.Value.ToString()));
            }
            if (negated) {
                sb.Append(")");
            }
            sb.Append(")");
            return true;
        }

        /// <summary>
        /// Replaces the characters that have meaning in a filter value (backslash, asterisk, both
        /// parentheses and NUL) with a backslash and two hex digits. All other characters pass
        /// through unchanged.
        /// </summary>
        private static string EscapeFilterValue(string value) {
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value) {
                switch (c) {
                    case '\\':
                        sb.Append("\\5c");
                        break;
                    case '*':
                        sb.Append("\\2a");
                        break;
                    case '(':
                        sb.Append("\\28");
                        break;
                    case ')':
                        sb.Append("\\29");
                        break;
                    case '\0':
                        sb.Append("\\00");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Each byte becomes a backslash and two uppercase hex digits, so {0x0A, 0xFF} gives
        /// \0A\FF. A null array gives an empty value, and the filter then reads (name=).
        /// </summary>
        private string ConvertByteArrayToOctetString(byte[] array) {
            if (array == null) {
                return String.Empty;
            }
            StringBuilder sb = new StringBuilder(array.Length * 3);
            foreach (byte b in array) {
                sb.Append("\\");
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }
}

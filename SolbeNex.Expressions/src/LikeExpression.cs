/*
 * Decides a case-insensitive LIKE-style match of one string property. On every Evaluate call it
 * turns the stored pattern into an anchored regular expression and matches it against the
 * property's value read from the given collection.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using SolbeNex.Data;

namespace SolbeNex.Expressions {
    /// <summary>
    /// Matches a string property against a pattern in which '%' stands for any run of characters
    /// and '_' for one character, ignoring case.
    /// </summary>
    public class LikeExpression : Expression {
        private PropertyDefinition<string> _PropertyDefinition;
        private string _Value;

        public PropertyDefinition<string> PropertyDefinition {
            [DebuggerStepThrough()]
            get { return _PropertyDefinition; }
        }

        public string Value {
            [DebuggerStepThrough()]
            get { return _Value; }
        }

        public LikeExpression(PropertyDefinition<string> propertyDefinition, string value) {
            if (propertyDefinition == null) {
                throw new ArgumentNullException("propertyDefinition");
            }
            this._PropertyDefinition = propertyDefinition;
            this._Value = value;
        }

        public override bool Evaluate(PropertyCollection properties) {
            if (properties == null) {
                throw new ArgumentNullException("properties");
            }
            string value = properties.GetPropertyValue(_PropertyDefinition);
            // A missing value or a missing pattern counts as no match rather than an error.
            if (value == null || _Value == null) {
                return false;
            }
            // For example, pattern "a%_b." becomes "^a.*.b\.$": any other character is escaped so
            // it matches literally, and the anchors require the whole value to match.
            StringBuilder pattern = new StringBuilder("^");
            foreach (char c in _Value) {
                pattern.Append(c == '%' ? ".*" : c == '_' ? "." : Regex.Escape(c.ToString()));
            }
            pattern.Append("$");
            // Singleline lets '.' also match newlines, so '%' and '_' span line breaks;
            // CultureInvariant keeps the case folding independent of the current culture.
            return Regex.IsMatch(value, pattern.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
        }
    }
}

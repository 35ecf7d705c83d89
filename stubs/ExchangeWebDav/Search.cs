// Stand-in for an Exchange server's WebDAV interface: the SEARCH verb's SQL. It parses the subset the client writes
// (SELECT list, FROM SCOPE traversals, WHERE with =, <>, <, <=, >, >=, LIKE, IS [NOT] NULL, CAST("v" AS "type"),
// AND/OR/NOT, ORDER BY) and evaluates it on the property values in the store.
namespace ExchangeWebDav
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>A parsed SEARCH statement.</summary>
    internal sealed class Query
    {
        private readonly List<string> _Tokens = new List<string>();
        private int _Position;

        /// <summary>The selected property names; empty for <c>SELECT *</c>.</summary>
        public readonly List<string> Select = new List<string>();

        /// <summary>Each scope's traversal (shallow, deep, hierarchical, softdeleted) and url or path.</summary>
        public readonly List<KeyValuePair<string, string>> Scopes = new List<KeyValuePair<string, string>>();

        /// <summary>The ORDER BY names, each with true for DESC.</summary>
        public readonly List<KeyValuePair<string, bool>> OrderBy = new List<KeyValuePair<string, bool>>();

        /// <summary>The WHERE condition; null when there is none.</summary>
        public Func<Func<string, Prop>, bool> Where;

        public Query(string sql)
        {
            Tokenize(sql);
            this.Expect("SELECT");
            if (this.Accept("*") == null)
            {
                do
                {
                    this.Select.Add(this.Identifier());
                }
                while (this.Accept(",") != null);
            }
            this.Expect("FROM");
            this.Expect("SCOPE");
            this.Expect("(");
            do
            {
                Match scope = Regex.Match(this.Literal(), "^\\s*(?<t>\\w+)\\s+TRAVERSAL\\s+OF\\s+\"(?<u>[^\"]*)\"\\s*$", RegexOptions.IgnoreCase);
                if (!scope.Success)
                {
                    throw new FormatException("Invalid scope.");
                }
                this.Scopes.Add(new KeyValuePair<string, string>(scope.Groups["t"].Value.ToLowerInvariant(), scope.Groups["u"].Value.Replace("%22", "\"")));
            }
            while (this.Accept(",") != null);
            this.Expect(")");
            if (this.Accept("WHERE") != null)
            {
                this.Where = this.Or();
            }
            if (this.Accept("ORDER") != null)
            {
                this.Expect("BY");
                do
                {
                    string name = this.Identifier();
                    bool descending = this.Accept("DESC") != null;
                    if (!descending)
                    {
                        this.Accept("ASC");
                    }
                    this.OrderBy.Add(new KeyValuePair<string, bool>(name, descending));
                }
                while (this.Accept(",") != null);
            }
            // Any clause left after ORDER BY throws here, so a GROUP BY clause is rejected in this
            // stub, while Exchange's SEARCH accepts GROUP BY.
            if (this._Position < this._Tokens.Count)
            {
                throw new FormatException("Unexpected " + this._Tokens[this._Position]);
            }
        }

        #region Tokens

        private void Tokenize(string sql)
        {
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '"' || c == '\'')
                {
                    // Quoted: "identifier" or 'literal'; a doubled quote stands for the quote itself.
                    var text = new StringBuilder().Append(c);
                    for (i++; ; i++)
                    {
                        if (i >= sql.Length)
                        {
                            throw new FormatException("Unterminated quote.");
                        }
                        if (sql[i] == c && (i + 1 >= sql.Length || sql[i + 1] != c))
                        {
                            break;
                        }
                        text.Append(sql[i]);
                        i += sql[i] == c ? 1 : 0;
                    }
                    i++;
                    this._Tokens.Add(text.ToString());
                }
                else if ("<>=".IndexOf(c) >= 0)
                {
                    int length = i + 1 < sql.Length && (sql[i + 1] == '=' || (c == '<' && sql[i + 1] == '>')) ? 2 : 1;
                    this._Tokens.Add(sql.Substring(i, length));
                    i += length;
                }
                else if ("(),*".IndexOf(c) >= 0)
                {
                    this._Tokens.Add(c.ToString());
                    i++;
                }
                else
                {
                    int start = i;
                    while (i < sql.Length && !char.IsWhiteSpace(sql[i]) && "\"'<>=(),".IndexOf(sql[i]) < 0)
                    {
                        i++;
                    }
                    this._Tokens.Add(sql.Substring(start, i - start));
                }
            }
        }

        private string Peek()
        {
            return this._Position < this._Tokens.Count ? this._Tokens[this._Position] : "";
        }

        private string Accept(string token)
        {
            if (string.Equals(this.Peek(), token, StringComparison.OrdinalIgnoreCase))
            {
                return this._Tokens[this._Position++];
            }
            return null;
        }

        private void Expect(string token)
        {
            if (this.Accept(token) == null)
            {
                throw new FormatException("Expected " + token + " instead of " + this.Peek());
            }
        }

        private string Quoted(char quote)
        {
            string token = this.Peek();
            if (token.Length == 0 || token[0] != quote)
            {
                throw new FormatException("Expected a quoted value instead of " + token);
            }
            this._Position++;
            return token.Substring(1);
        }

        private string Identifier()
        {
            return this.Quoted('"');
        }

        private string Literal()
        {
            return this.Quoted('\'');
        }

        #endregion

        #region Conditions

        private Func<Func<string, Prop>, bool> Or()
        {
            Func<Func<string, Prop>, bool> left = this.And();
            while (this.Accept("OR") != null)
            {
                Func<Func<string, Prop>, bool> first = left, second = this.And();
                left = p => first(p) || second(p);
            }
            return left;
        }

        private Func<Func<string, Prop>, bool> And()
        {
            Func<Func<string, Prop>, bool> left = this.Unary();
            while (this.Accept("AND") != null)
            {
                Func<Func<string, Prop>, bool> first = left, second = this.Unary();
                left = p => first(p) && second(p);
            }
            return left;
        }

        private Func<Func<string, Prop>, bool> Unary()
        {
            if (this.Accept("NOT") != null)
            {
                Func<Func<string, Prop>, bool> inner = this.Unary();
                return p => !inner(p);
            }
            if (this.Accept("(") != null)
            {
                Func<Func<string, Prop>, bool> inner = this.Or();
                this.Expect(")");
                return inner;
            }
            return this.Predicate();
        }

        private Func<Func<string, Prop>, bool> Predicate()
        {
            string name = this.Identifier();
            if (this.Accept("IS") != null)
            {
                bool not = this.Accept("NOT") != null;
                this.Expect("NULL");
                return p => (p(name) == null) != not;
            }
            if (this.Accept("LIKE") != null)
            {
                var pattern = new Regex("^" + Regex.Escape(this.Literal()).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                return p => Values(p(name)).Any(v => pattern.IsMatch(v));
            }
            string op = this.Peek();
            if (!new[] { "=", "<>", "<", "<=", ">", ">=" }.Contains(op))
            {
                // Any other predicate, including the CONTAINS and FREETEXT full-text predicates
                // that Exchange's SEARCH accepts, throws FormatException in this stub, while
                // Exchange runs a full-text search.
                throw new FormatException("Unknown operator " + op);
            }
            this._Position++;
            string value, type = null;
            if (this.Accept("CAST") != null)
            {
                this.Expect("(");
                value = this.Peek().StartsWith("'", StringComparison.Ordinal) ? this.Literal() : this.Identifier();
                this.Expect("AS");
                type = this.Peek().StartsWith("'", StringComparison.Ordinal) ? this.Literal() : this.Identifier();
                this.Expect(")");
            }
            else if (this.Peek().StartsWith("'", StringComparison.Ordinal))
            {
                value = this.Literal();
            }
            else
            {
                value = this.Peek();
                this._Position++;
                type = bool.TryParse(value, out bool unused) ? Store.BooleanType : "float";
            }
            return p => Values(p(name)).Any(v =>
            {
                int? result = Compare(v, value, type);
                switch (op)
                {
                    case "=": return result == 0;
                    case "<>": return result != 0 && result != null;
                    case "<": return result < 0;
                    case "<=": return result <= 0;
                    case ">": return result > 0;
                    default: return result >= 0;
                }
            });
        }

        private static IEnumerable<string> Values(Prop prop)
        {
            return prop == null ? Enumerable.Empty<string>() : prop.Values;
        }

        #endregion

        /// <summary>Compares two values as the given type (number, boolean, date or string); null when one does not parse.</summary>
        public static int? Compare(string a, string b, string type)
        {
            type = (type ?? "string").ToLowerInvariant();
            if (type.StartsWith("mv.", StringComparison.Ordinal))
            {
                type = type.Substring(3);
            }
            if (type == "boolean")
            {
                bool? x = ParseBool(a), y = ParseBool(b);
                return x == null || y == null ? (int?)null : x.Value.CompareTo(y.Value);
            }
            if (type.StartsWith("date", StringComparison.Ordinal) || type == "time")
            {
                const DateTimeStyles Styles = DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal;
                return DateTime.TryParse(a, CultureInfo.InvariantCulture, Styles, out DateTime x) && DateTime.TryParse(b, CultureInfo.InvariantCulture, Styles, out DateTime y) ? x.CompareTo(y) : (int?)null;
            }
            if (Regex.IsMatch(type, "^(u?i[1248]|int|float|r[48]|number|fixed.*|long)$"))
            {
                return double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out double x) && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out double y) ? x.CompareTo(y) : (int?)null;
            }
            return type == "bin.base64" ? string.CompareOrdinal(a, b) : string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static bool? ParseBool(string value)
        {
            switch ((value ?? "").Trim().ToLowerInvariant())
            {
                case "1":
                case "true":
                    return true;
                case "0":
                case "false":
                    return false;
                default:
                    return null;
            }
        }
    }
}

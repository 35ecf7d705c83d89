/*
 * A condition every property collection satisfies; LdapFormatter writes nothing for it.
 */
using SolbeNex.Data;

namespace SolbeNex.Expressions {
    public class NullExpression : Expression {
        public override bool Evaluate(PropertyCollection properties) {
            return true;
        }
    }
}

/*
 * Base for nodes that combine child expressions. It copies the given sequence into its own list at
 * construction and exposes that list to evaluation and formatting. A null sequence throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace SolbeNex.Expressions {
    public abstract class OperatorExpression : Expression {
        private List<Expression> _Expressions;

        public IList<Expression> Expressions {
            [DebuggerStepThrough()]
            get { return _Expressions; }
        }

        protected OperatorExpression(IEnumerable<Expression> expressions) {
            this._Expressions = new List<Expression>();
            if (expressions == null) {
                throw new ArgumentNullException("expressions");
            }
            this._Expressions.AddRange(expressions);
        }
    }
}

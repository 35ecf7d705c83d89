using System.Diagnostics;

namespace SolbeNex.Expressions {
    internal class CompareExpression<T> : Expression {
        private string _Name;
        private T _Value;
        private CompareType _CompareType;

        public CompareType CompareType {
            [DebuggerStepThrough()]
            get { return _CompareType; }
            [DebuggerStepThrough()]
            set { _CompareType = value; }
        }

        public T Value {
            [DebuggerStepThrough()]
            get { return _Value; }
            [DebuggerStepThrough()]
            set { _Value = value; }
        }

        public string Name {
            [DebuggerStepThrough()]
            get { return _Name; }
            [DebuggerStepThrough()]
            set { _Name = value; }
        }

        public CompareExpression(string name, CompareType compareType, T value) {
            this._Name = name;
            this._Value = value;
            this.CompareType = compareType;
        }
    }
}

/*
 * Represents a named variable whose value is computed on demand by a delegate that receives the
 * evaluation context. The instance from Builder is itself the variable: the setters mutate it and
 * Build returns the same object, so setter calls made after Build change the built variable.
 */
using System;
using System.Diagnostics;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces.Misc;

namespace BRINEMEX.DDM.Evaluation
{
    [DebuggerDisplay("${Identifier,nq}")]
    internal class DDMVariable : IDDMVariable, ICloneable_<IDDMVariable>, IDDMVariableBuilder
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Func<IDDMEvaluationContext, object> _Evaluator;

        protected DDMVariable() { }

        protected DDMVariable(DDMVariable other)
        {
            Identifier = other.Identifier;
            VariableType = other.VariableType;
            _Evaluator = other._Evaluator;
        }


        public string Identifier { get; private set; }

        public DDMExpressionReturnType VariableType { get; private set; }

        /// <summary>
        /// Returns null when no evaluator has been set.
        /// </summary>
        public object Evaluate(IDDMEvaluationContext context)
        {
            return _Evaluator?.Invoke(context);
        }

        /// <summary>
        /// The copy shares the evaluator delegate, and with it any state the delegate captured.
        /// </summary>
        public IDDMVariable Clone()
        {
            return new DDMVariable(this);
        }

        #region Builder
        public static IDDMVariableBuilder Builder => new DDMVariable();

        public IDDMVariableBuilder SetIdentifier(string identifier)
        {
            Identifier = identifier;
            return this;
        }

        public IDDMVariableBuilder SetVariableType(DDMExpressionReturnType type)
        {
            VariableType = type;
            return this;
        }

        public IDDMVariableBuilder SetEvaluator(Func<IDDMEvaluationContext, object> evaluator)
        {
            _Evaluator = evaluator;
            return this;
        }

        /// <summary>
        /// Only a null identifier is rejected here; an empty one passes and is later ignored by
        /// DDMEvaluationContext.AddVariable.
        /// </summary>
        public IDDMVariable Build()
        {
            if (Identifier == null)
            {
                return null;
            }

            return this;
        }
        #endregion
    }
}

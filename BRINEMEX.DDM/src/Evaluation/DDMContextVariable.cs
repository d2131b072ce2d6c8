/*
 * Adapts a DDM variable to the XSLT variable interface so that XPath expressions evaluated under
 * an XsltContext can resolve it. Create returns null for a null variable, while the constructor
 * throws on one. Evaluate traces before and after, and hands the context on to the DDM variable.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.DDM.Evaluation
{
    [System.Diagnostics.DebuggerDisplay("{Variable.Identifier}")]
    internal class DDMContextVariable : IXsltContextVariable
    {
        #region Construction

        protected DDMContextVariable(IDDMVariable variable)
        {
            if (variable == null) {
                throw new ArgumentNullException();
            }

            this.Variable = variable;
        }


        internal static IXsltContextVariable Create(IDDMVariable variable)
        {
            IXsltContextVariable v = null;

            if (variable != null) {
                v = new DDMContextVariable(variable);
            }

            return v;
        }

        #endregion

        protected IDDMVariable Variable { get; private set; }
        
        public object Evaluate(XsltContext xsltContext)
        {
            object result = null;

            var variable = this.Variable;
            DataDiagnosticsManager.Trace.EvaluatingVariable(variable);
            if (variable != null) { 
                // The context is passed with an as-cast, so any XsltContext that is not also an
                // IDDMEvaluationContext reaches the variable as null.
                result = variable.Evaluate(xsltContext as IDDMEvaluationContext);
                // A node-set variable that yields null is replaced by an empty iterator, so XPath
                // gets a node set rather than null.
                if (result == null && variable.VariableType == DDMExpressionReturnType.NodeSet) {
                    result = EmptyNodeIterator.GetEmpty();
                }
            }
            DataDiagnosticsManager.Trace.EvaluatedVariable(this.Variable, result);

            return result;
        }

        #region IXsltContextVariable

        /// <summary>
        /// Both flags are fixed to false, so the variable is always reported as global and never as
        /// a parameter.
        /// </summary>
        public bool IsLocal { get { return false; } }
        public bool IsParam { get { return false; } }
        /// <summary>
        /// The cast maps by numeric value, so DDMExpressionReturnType members must share their
        /// numbers with XPathResultType.
        /// </summary>
        public XPathResultType VariableType { get { return (XPathResultType)this.Variable.VariableType; } }
        #endregion
    }
}

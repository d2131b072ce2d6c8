/*
 * Wraps a compiled XPath expression so it can be compiled once against a compilation context and
 * then evaluated through any evaluation context, which performs the actual navigation. Each
 * instance holds its own copy of the compiled expression, made in the constructor.
 */
using System;
using System.Diagnostics;
using System.Xml.XPath;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces.Misc;

namespace BRINEMEX.DDM.Evaluation
{
    [DebuggerDisplay("{Expression}")]
    internal class DDMExpression : IDDMExpression, ICloneable_<IDDMExpression>
    {
        public readonly XPathExpression CompiledExpression;
       
        /// <summary>
        /// A null expression throws. Cloning keeps this instance independent of the caller's
        /// compiled object.
        /// </summary>
        protected DDMExpression(XPathExpression expr)
        {
            if (expr == null)
            {
                throw new ArgumentNullException();
            }

            CompiledExpression = expr.Clone();
        }

        protected DDMExpression(DDMExpression other) : this(other.CompiledExpression)
        {
        }

        /// <summary>
        /// Returns null when compilation fails and the configuration is not a compiler, so callers
        /// must handle a null expression.
        /// </summary>
        internal static IDDMExpression Compile(string expression, IDDMCompilationContext context)
        {
            IDDMExpression res = null;
            try
            { 
                res = new DDMExpression(XPathExpression.Compile(expression, context as System.Xml.Xsl.XsltContext));
            }
            catch (XPathException ex)
            {
                DataDiagnosticsManager.Trace.FailedToCompileExpression(expression, ex);
                //only throw on compile. If you fail at evaluation, just return an empty evaluation so as not to disrup the engine
                if (ConfigValues.Instance.IsCompiler)
                {
                    throw;
                }
            }
            
            return res;
        }

        public string Expression => CompiledExpression.Expression;

        /// <summary>
        /// The XPath result type is cast numerically, so the two enums must share numeric values.
        /// </summary>
        public DDMExpressionReturnType ReturnType => (DDMExpressionReturnType)CompiledExpression.ReturnType;
        
        /// <summary>
        /// A null context gives null rather than throwing.
        /// </summary>
        public object Evaluate(IDDMEvaluationContext context)
        {
            object res = null;
            if (context != null)
            { 
                res = context.Evaluate(this);
            }

            return res;
        }

        public IDDMExpression Clone()
        {
            return new DDMExpression(this);
        }
    }
}

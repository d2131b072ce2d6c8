/*
 * Implements the numeric XPath function sumValue over a single node-set argument; the total comes
 * from ConvertToNumberTotal, and ValueOrDefault turns a missing total into 0.
 */
using System.Xml.XPath;
using System.Xml.Xsl;

namespace BRINEMEX.DDM.Evaluation.Functions
{
    internal class SumValueFunction : BaseFunction
    {
        internal SumValueFunction(params XPathResultType[] args) : base(args) { }

        public override string FunctionName
        {
            get { return "sumValue"; }
        }

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            // Passing 0D as the default means a total that ConvertToNumberTotal cannot produce is
            // reported as 0.
            double result = ValueOrDefault(ConvertToNumberTotal(args[0]), 0D);

            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, result);
            return result;
        }

        public override XPathResultType ReturnType
        {
            get { return XPathResultType.Number; }
        }

        /// <summary>
        /// Only the node-set signature is registered, so sumValue cannot be called with a number or
        /// string.
        /// </summary>
        internal static readonly BaseFunction[] Overloads = new BaseFunction[] {
            new SumValueFunction(
            XPathResultType.NodeSet
            )
        };
    }
}

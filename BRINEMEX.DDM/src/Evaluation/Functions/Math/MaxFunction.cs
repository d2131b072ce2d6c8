/*
 * Returns the larger of two arguments after each is converted by ConvertToNumber.
 */
using System;
using System.Linq;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace BRINEMEX.DDM.Evaluation.Functions.Math
{
    class MaxFunction : BaseFunction
    {
        #region public
        internal MaxFunction(params XPathResultType[] args) : base(args) { }

        internal static readonly BaseFunction[] Overloads = new BaseFunction[] {
            new MaxFunction(XPathResultType.Number, XPathResultType.Number)
        };

        public override string FunctionName { get => "max"; }
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            // Enumerable.Max over nullable doubles skips nulls, so max of 3 and a value that does
            // not convert is 3. The result is null only when neither argument converts.
            double? result = args.Select(x => BaseFunction.ConvertToNumber(x)).Max();
            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, result);
            return result;
        }

        public override XPathResultType ReturnType { get => XPathResultType.Number; }
        #endregion public
    }
}

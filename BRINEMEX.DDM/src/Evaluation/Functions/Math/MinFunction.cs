/*
 * Returns the smaller of two arguments after each is converted by ConvertToNumber.
 */
using System;
using System.Linq;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace BRINEMEX.DDM.Evaluation.Functions.Math
{
    class MinFunction : BaseFunction
    {
        #region public
        internal MinFunction(params XPathResultType[] args) : base(args) { }

        internal static readonly BaseFunction[] Overloads = new BaseFunction[] {
            new MinFunction(XPathResultType.Number, XPathResultType.Number)
        };

        public override string FunctionName { get => "min"; }
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            // Enumerable.Min over nullable doubles skips nulls, so min of 3 and a value that does
            // not convert is 3. The result is null only when neither argument converts.
            double? result = args.Select(x => BaseFunction.ConvertToNumber(x)).Min();
            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, result);
            return result;
        }

        public override XPathResultType ReturnType { get => XPathResultType.Number; }
        #endregion public
    }
}

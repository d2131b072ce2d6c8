/*
 * Returns the absolute value of its argument, given as a number or a node set, after
 * ConvertToNumber. It returns null when the argument does not convert.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace BRINEMEX.DDM.Evaluation.Functions.Math
{
    class AbsFunction : BaseFunction
    {
        #region public
        internal AbsFunction(params XPathResultType[] args) : base(args) { }

        internal static readonly BaseFunction[] Overloads = new BaseFunction[] {
            new AbsFunction(XPathResultType.Number),
            new AbsFunction(XPathResultType.NodeSet)
        };

        public override string FunctionName { get => "abs"; }
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            // Stays null when ConvertToNumber yields no value, so an argument that does not
            // convert gives null rather than zero; -3.5 gives 3.5.
            double? result = null;
            double? arg0 = BaseFunction.ConvertToNumber(args[0]);
            if (arg0.HasValue)
            {
                result = System.Math.Abs(arg0.Value);
            }
            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, result);
            return result;
        }

        public override XPathResultType ReturnType { get => XPathResultType.Number; }
        #endregion public
    }
}

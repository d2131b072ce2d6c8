/*
 * Returns a number that is never negative. With one argument it is that value, and with two it is
 * the first minus the second. Negative results and arguments that do not convert become zero.
 */
using System;
using System.Linq;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace BRINEMEX.DDM.Evaluation.Functions.Math
{
    class ZFunction : BaseFunction
    {
        #region public
        internal ZFunction(params XPathResultType[] args) : base(args) { }

        internal static readonly BaseFunction[] Overloads = new BaseFunction[] {
            new ZFunction(XPathResultType.Number),
            new ZFunction(XPathResultType.Number, XPathResultType.Number),
            new ZFunction(XPathResultType.NodeSet),
            new ZFunction(XPathResultType.NodeSet, XPathResultType.Number),
            new ZFunction(XPathResultType.Number, XPathResultType.NodeSet),
            new ZFunction(XPathResultType.NodeSet, XPathResultType.NodeSet)
        };

        public override string FunctionName { get => "z"; }
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            double result = 0;
            switch (args.Length)
            {
                case 1:
                    // An argument that does not convert counts as 0.
                    result = BaseFunction.ValueOrDefault(BaseFunction.ConvertToNumber(args[0]), 0);
                    break;
                case 2:
                    double? arg0 = BaseFunction.ConvertToNumber(args[0]);
                    double? arg1 = BaseFunction.ConvertToNumber(args[1]);
                    // The lifted subtraction is null if either side is null, so a missing operand
                    // makes the whole result 0: z(5, null) gives 0, not 5.
                    result = BaseFunction.ValueOrDefault(arg0 - arg1, 0);
                    break;
                default:
                    // Reached only for other argument counts, which none of the listed overloads
                    // declare.
                    throw new ArgumentOutOfRangeException(nameof(args));
            }

            // Clamps at zero: z(3, 5) is -2 and becomes 0, while z(5, 3) stays 2.
            result = System.Math.Max(result, 0);
            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, result);
            return result;
        }

        public override XPathResultType ReturnType { get => XPathResultType.Number; }
        #endregion public
    }
}

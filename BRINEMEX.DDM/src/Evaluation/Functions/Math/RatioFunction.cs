/*
 * Computes a percentage: the first number divided by the second, times 100, rounded by _Round. It
 * returns null when either argument does not convert to a number.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace BRINEMEX.DDM.Evaluation.Functions.Math
{
    class RatioFunction : BaseFunction
    {
        internal RatioFunction(params XPathResultType[] args) : base(args) { }

        internal static readonly BaseFunction[] Overloads = new BaseFunction[] {
            new RatioFunction(XPathResultType.Number, XPathResultType.Number),
            new RatioFunction(XPathResultType.NodeSet, XPathResultType.Number),
            new RatioFunction(XPathResultType.Number, XPathResultType.NodeSet),
            new RatioFunction(XPathResultType.NodeSet, XPathResultType.NodeSet)
        };

        public override string FunctionName { get => "ratio"; }
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            double? result = null;

            double? arg0 = BaseFunction.ConvertToNumber(args[0]);
            double? arg1 = BaseFunction.ConvertToNumber(args[1]);

            if ((arg0.HasValue) && (arg1.HasValue))
            {
                result = InvokeImpl(arg0.Value, arg1.Value);
            }

            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, result);
            return result;
        }

        // This approximation of ratio computation represents what happens in the actual Operational C#.
        // DO NOT CHANGE THIS VALUE without first understanding the implications.
        public static double InvokeImpl(double arg0, double arg1)
        {
            // The range holds only positive and negative zero, because -5E-324 rounds to the
            // smallest negative double. A zero divisor is replaced by double.Epsilon, so ratio(0,
            // 0) gives 0 instead of NaN, and ratio(3, 0) overflows to positive infinity before
            // rounding.
            if (arg1 > -5E-324 && arg1 < double.Epsilon)
            {
                arg1 = double.Epsilon;
            }

            // For 1 and 4 this is 0.25 times 100, which is 25 before _Round.
            return (_Round(((arg0 / arg1) * 100)));
        }

        public override XPathResultType ReturnType { get => XPathResultType.Number; }
    }
}

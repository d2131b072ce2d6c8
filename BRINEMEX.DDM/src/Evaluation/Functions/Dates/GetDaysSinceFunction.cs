/*
 * Implements getDaysSince, which gives the number of whole days from a start date to an end date.
 * The end date defaults to today when only one argument is given. The difference is rounded, and
 * the result falls back to 0 when either date fails to convert.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
namespace BRINEMEX.DDM.Evaluation.Functions.Dates
{
    internal class GetDaysSinceFunction : BaseFunction
    {
        protected GetDaysSinceFunction(params XPathResultType[] args) : base(args)
        {
        }

        public override string FunctionName
        {
            get
            {
                return "getDaysSince";
            }
        }
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(this.FunctionName, args);
            double? totalDays = default;
            DateTime? dateBegin = ConvertToDate(args[0]);
            // Today's date goes through ConvertToDate in its string form, the same path a supplied
            // argument takes.
            DateTime? dateEnd = ConvertToDate(args.Length > 1 ? args[1] : DateTodayFunction.GetTodayAsXPathResult());
            double functionValue;
            if (dateBegin.HasValue && dateEnd.HasValue)
            {
                var difference = dateEnd.Value.Subtract(dateBegin.Value);
                // Math.Round rounds half to even, so 36 hours gives 1.5 and rounds to 2, and 60
                // hours gives 2.5 and also rounds to 2. An end before the start gives a negative
                // count.
                totalDays = System.Math.Round(difference.TotalDays, 0);
            }

            functionValue = ValueOrDefault(totalDays, 0d);
            DataDiagnosticsManager.Trace.Invoked(this.FunctionName, args, functionValue);
            return functionValue;
        }

        public override XPathResultType ReturnType
        {
            get
            {
                return XPathResultType.Number;
            }
        }
        /// <summary>
        /// One-argument and two-argument forms are provided, with each argument a navigator or a
        /// node set.
        /// </summary>
        internal new static readonly BaseFunction[] Overloads = new BaseFunction[] { new GetDaysSinceFunction(XPathResultType.Navigator), new GetDaysSinceFunction(XPathResultType.NodeSet), new GetDaysSinceFunction(XPathResultType.Navigator, XPathResultType.Navigator), new GetDaysSinceFunction(XPathResultType.NodeSet, XPathResultType.Navigator), new GetDaysSinceFunction(XPathResultType.Navigator, XPathResultType.NodeSet), new GetDaysSinceFunction(XPathResultType.NodeSet, XPathResultType.NodeSet) };

    }
}

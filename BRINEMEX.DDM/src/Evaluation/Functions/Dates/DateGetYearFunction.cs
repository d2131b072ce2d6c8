/*
 * Implements dateGetYear, which returns the year of a converted date as a number and is traced
 * before and after each call.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
namespace BRINEMEX.DDM.Evaluation.Functions.Dates
{
    internal class DateGetYearFunction : BaseFunction
    {
        internal DateGetYearFunction(params XPathResultType[] args) : base(args)
        {
        }

        public override string FunctionName
        {
            get
            {
                return "dateGetYear";
            }
        }
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(this.FunctionName, args);
            object functionValue = null;
            // If the argument does not convert to a date, null is returned. Otherwise the year is
            // boxed as an int from 1 to 9999, the DateTime range.
            DateTime? date = ConvertToDate(args[0]);
            if (date.HasValue)
            {
                functionValue = date.Value.Year;
            }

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
        /// A single argument is accepted, either a node set or a navigator.
        /// </summary>
        internal new static readonly BaseFunction[] Overloads = new BaseFunction[] { new DateGetYearFunction(XPathResultType.NodeSet), new DateGetYearFunction(XPathResultType.Navigator) };

    }
}

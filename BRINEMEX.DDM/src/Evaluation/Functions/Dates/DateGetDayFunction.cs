/*
 * Implements dateGetDay, which returns the day of the month of a converted date as a number and is
 * traced before and after each call.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
namespace BRINEMEX.DDM.Evaluation.Functions.Dates
{
    internal class DateGetDayFunction : BaseFunction
    {
        internal DateGetDayFunction(params XPathResultType[] args) : base(args)
        {
        }

        public override string FunctionName
        {
            get
            {
                return "dateGetDay";
            }
        }
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(this.FunctionName, args);
            object functionValue = null;
            // If the argument does not convert to a date, null is returned. Otherwise the day is
            // boxed as an int from 1 to 31.
            DateTime? date = ConvertToDate(args[0]);
            if (date.HasValue)
            {
                functionValue = date.Value.Day;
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
        internal new static readonly BaseFunction[] Overloads = new BaseFunction[] { new DateGetDayFunction(XPathResultType.NodeSet), new DateGetDayFunction(XPathResultType.Navigator) };
    }
}

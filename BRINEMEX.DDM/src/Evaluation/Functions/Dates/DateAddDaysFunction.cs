/*
 * Implements dateAddDays, which shifts a date by a number of days and returns the result in the
 * form produced by DateToXPathResult. Each call is traced before and after evaluation.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
namespace BRINEMEX.DDM.Evaluation.Functions.Dates
{
    internal class DateAddDaysFunction : BaseFunction
    {
        internal DateAddDaysFunction(params XPathResultType[] args) : base(args)
        {
        }

        public override string FunctionName
        {
            get
            {
                return "dateAddDays";
            }
        }
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(this.FunctionName, args);
            object functionValue = null;
            // If the date does not convert, DateToXPathResult receives null. If only the day count
            // fails to convert, the unchanged date is returned.
            DateTime? date = ConvertToDate(args[0]);
            if (date.HasValue)
            {
                double? addDays = ConvertToNumberTotal(args[1]);
                if (addDays.HasValue)
                {
                    // AddDays accepts fractional counts, so -1.5 moves the date back 36 hours. A
                    // result outside the DateTime range throws ArgumentOutOfRangeException, which
                    // is not caught here.
                    date = date.Value.AddDays(addDays.Value);
                }
            }
            functionValue = DateToXPathResult(date);
            DataDiagnosticsManager.Trace.Invoked(this.FunctionName, args, functionValue);
            return functionValue;
        }

        public override XPathResultType ReturnType
        {
            get
            {
                return XPathResultType.Navigator;
            }
        }
        internal new static readonly BaseFunction[] Overloads = new BaseFunction[] { new DateAddDaysFunction(XPathResultType.Navigator, XPathResultType.Number), new DateAddDaysFunction(XPathResultType.NodeSet, XPathResultType.Number), new DateAddDaysFunction(XPathResultType.Navigator, XPathResultType.NodeSet), new DateAddDaysFunction(XPathResultType.NodeSet, XPathResultType.NodeSet) };
    }
}

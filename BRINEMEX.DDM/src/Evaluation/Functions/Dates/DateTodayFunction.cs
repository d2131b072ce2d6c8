/*
 * Implements dateToday, which returns today's date from SystemDateTime.Today in the form produced
 * by DateToXPathResult.
 */
using System.Xml.Xsl;
using System.Xml.XPath;
using BRINEMEX.Utilities.Tools;
namespace BRINEMEX.DDM.Evaluation.Functions.Dates
{
    internal class DateTodayFunction : BaseFunction
    {
        internal DateTodayFunction(params XPathResultType[] args) : base(args)
        {
        }

        public override string FunctionName
        {
            get
            {
                return "dateToday";
            }
        }
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            // No argument is read, and args is passed on only so the trace records the call as
            // made.
            DataDiagnosticsManager.Trace.Invoking(this.FunctionName, args);
            object functionValue = default;
            functionValue = GetTodayAsXPathResult();
            DataDiagnosticsManager.Trace.Invoked(this.FunctionName, args, functionValue);
            return functionValue;
        }

        /// <summary>
        /// This static helper lets other functions use the same today value. GetDaysSince uses it
        /// as its default end date.
        /// </summary>
        public static string GetTodayAsXPathResult()
        {
            return DateToXPathResult(SystemDateTime.Today());
        }
        public override XPathResultType ReturnType
        {
            get
            {
                return XPathResultType.Navigator;
            }
        }
        /// <summary>
        /// The only overload takes no arguments.
        /// </summary>
        internal new static readonly BaseFunction[] Overloads = new BaseFunction[] { new DateTodayFunction(new XPathResultType[] { }) };
    }
}

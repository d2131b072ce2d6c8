/*
 * Implements newDate, which builds a date from year, month and day numbers and returns it in the
 * form produced by DateToXPathResult, or null when that fails.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
namespace BRINEMEX.DDM.Evaluation.Functions.Dates
{
    internal class NewDateFunction : BaseFunction
    {
        internal NewDateFunction(params XPathResultType[] args) : base(args)
        {
        }

        public override string FunctionName
        {
            get
            {
                return "newDate";
            }
        }
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(this.FunctionName, args);
            object functionValue = null;
            // Any argument count other than three returns null without trying to build a date.
            if (args.Length == 3)
            {
                try
                {
                    // Convert.ToInt32 rounds a double half to even, so 2.5 becomes 2. An
                    // impossible date, such as month 13 or day 31 in a 30-day month, throws, and
                    // the empty catch turns any such exception into a null result.
                    functionValue = DateToXPathResult(new DateTime(Convert.ToInt32(args[0]), Convert.ToInt32(args[1]), Convert.ToInt32(args[2])));
                }
                catch
                {
                }
            }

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
        internal new static readonly BaseFunction[] Overloads = new BaseFunction[] { new NewDateFunction(XPathResultType.Number, XPathResultType.Number, XPathResultType.Number) };
    }
}

/*
 * Implements minDate, which converts each argument to a date and returns the earliest one in the
 * form produced by DateToXPathResult.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Linq;
namespace BRINEMEX.DDM.Evaluation.Functions.Dates
{
    internal class MinDateFunction : BaseFunction
    {
        internal MinDateFunction(params XPathResultType[] args) : base(args)
        {
        }

        public override string FunctionName
        {
            get
            {
                return "minDate";
            }
        }
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(this.FunctionName, args);
            // Each argument is converted on its own before the dates are compared.
            string functionValue = DateToXPathResult(InvokeImpl(args.Select(x => ConvertToDate(x)).ToArray()));
            DataDiagnosticsManager.Trace.Invoked(this.FunctionName, args, functionValue);
            return functionValue;
        }

        /// <summary>
        /// A null array gives null. Enumerable.Min over nullable dates skips nulls, so arguments
        /// that fail to convert are ignored, and an empty array or one holding only nulls also
        /// gives null.
        /// </summary>
        public static DateTime? InvokeImpl(params DateTime?[] dates)
        {
            if (dates == null)
            {
                return default;
            }

            return dates.Min();
        }

        public override XPathResultType ReturnType
        {
            get
            {
                return XPathResultType.Navigator;
            }
        }
        /// <summary>
        /// Accepts one node set or two navigators.
        /// </summary>
        internal new static readonly BaseFunction[] Overloads = new BaseFunction[] { new MinDateFunction(XPathResultType.NodeSet), new MinDateFunction(XPathResultType.Navigator, XPathResultType.Navigator) };
    }
}

/*
 * Computes an age as of today by passing its one date argument, paired with today's date from
 * DateTodayFunction, to the inherited ageOn calculation, so both functions share the same birthday
 * rule.
 */
using System.Xml.Xsl;
using System.Xml.XPath;

namespace BRINEMEX.DDM.Evaluation.Functions.Dates
{
    class AgeFunction : AgeOnFunction
    {
        internal AgeFunction(params XPathResultType[] args) : base(args) { }

        /// <summary>
        /// Hides the inherited two-argument list, so this function takes one date, given as a node
        /// set or a navigator.
        /// </summary>
        internal new static readonly BaseFunction[] Overloads = new BaseFunction[] {
            new AgeFunction(XPathResultType.NodeSet),
            new AgeFunction(XPathResultType.Navigator)
        };

        public override string FunctionName { get => "age"; }
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            object result = base.Invoke(xsltContext, new object[] { args[0], DateTodayFunction.GetTodayAsXPathResult() }, docContext);
            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, result);
            return result;
        }
    }
}

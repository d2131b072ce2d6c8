/*
 * Implements getSetting, which reads its single argument as a string key and returns the matching
 * setting value from the evaluation context, with tracing before and after.
 */
using System.Xml.XPath;
using System.Xml.Xsl;
using BRINEMEX.Infrastructure;

namespace BRINEMEX.DDM.Evaluation.Functions
{
    internal class GetSettingFunction : BaseFunction
    {
        protected GetSettingFunction(params XPathResultType[] args) : base(args)
        { }

        public override string FunctionName => "getSetting";

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);

            object o = null;
            // When the context is not a DDMEvaluationContext, no lookup happens and the function
            // returns null.
            if (xsltContext is DDMEvaluationContext context)
            {
                o = context.GetSettingValue(ConvertToString(args[0]));
            }

            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, o);
            return o;
        }

        public override XPathResultType ReturnType => XPathResultType.Any;

        internal static readonly BaseFunction[] Overloads =
        {
            new GetSettingFunction(XPathResultType.Navigator),
        };
    }
}

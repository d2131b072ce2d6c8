/*
 * Exposes isValidRule, the boolean counterpart of isValidRuleEx. It looks up the named rule in
 * RuleCollection, validates the second argument with it, and traces the call.
 */
using System.Xml.XPath;
using System.Xml.Xsl;

namespace BRINEMEX.DDM.Evaluation.Functions.String
{
    internal class IsValidRuleFunction : BaseFunction
    {
        public override string FunctionName { get; } = "isValidRule";

        public override XPathResultType ReturnType { get; } = XPathResultType.Boolean;

        protected IsValidRuleFunction(params XPathResultType[] args) : base(args)
        {
        }

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            bool? returnValue = null;
            var rule = ConvertToString(args[0]);
            var input = ConvertToString(args[1]);
            returnValue = InvokeImpl(rule, input);
            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, returnValue);
            return returnValue;
        }

        /// <summary>
        /// Only ValidRuleErrorCode.Success yields true. A null implementation makes the lifted
        /// comparison false, and an unknown rule name reaches TextRuleNotImplemented, whose
        /// RuleNotImplemented code also gives false.
        /// </summary>
        public static bool InvokeImpl(string rule, string input)
        {
            var impl = RuleCollection.GetImplementation(rule);
            return impl?.Validate(input) == ValidRuleErrorCode.Success;
        }

        /// <summary>
        /// Both overloads take the rule name first; they differ only in the type of the value
        /// argument.
        /// </summary>
        internal static readonly BaseFunction[] Overloads = new BaseFunction[]
            {
                new IsValidRuleFunction(XPathResultType.Navigator, XPathResultType.Navigator), 
                new IsValidRuleFunction(XPathResultType.Navigator, XPathResultType.NodeSet) 
            };
    }
}

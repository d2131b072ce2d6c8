/*
 * Exposes isValidRuleEx, which runs a named text rule from RuleCollection on a value. It returns
 * the rule's ValidRuleErrorCode as a number instead of a bool. Unlike most sibling functions,
 * Invoke emits no trace calls.
 */
using System;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace BRINEMEX.DDM.Evaluation.Functions.String
{
    internal class IsValidRuleExFunction : BaseFunction
    {
        public override string FunctionName { get; } = "isValidRuleEx";
        
        protected IsValidRuleExFunction(params XPathResultType[] args) : base(args)
        {
        }
        
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            var rule = ConvertToString(args[0]);
            var input = ConvertToString(args[1]);
            return ConvertToNumber(InvokeImpl(rule, input));
        }

        /// <summary>
        /// The first argument names the rule and the second is the value. An unknown name reaches
        /// TextRuleNotImplemented and yields its RuleNotImplemented code, and the enum value is
        /// converted through Convert.ToSByte.
        /// </summary>
        public static sbyte InvokeImpl(string rule, string input)
        {
            var impl = RuleCollection.GetImplementation(rule);
            if (impl == null)
            {
                return 1;
            }
            return Convert.ToSByte(impl.Validate(input));
        }

        public override XPathResultType ReturnType { get; }=XPathResultType.Number;

        internal static readonly BaseFunction[] Overloads = new BaseFunction[]
            {
                new IsValidRuleExFunction(XPathResultType.Navigator, XPathResultType.NodeSet), 
                new IsValidRuleExFunction(XPathResultType.Navigator, XPathResultType.Navigator) 
            };
    }
}

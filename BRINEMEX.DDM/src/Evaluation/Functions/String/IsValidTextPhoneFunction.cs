/*
 * Exposes isValidTextPhone, which accepts a string made only of digits and common phone separators
 * that holds at least ten digits. Invoke converts its argument to a string, traces the call and
 * returns InvokeImpl's result.
 */
using System;
using System.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace BRINEMEX.DDM.Evaluation.Functions.String
{
    internal class IsValidTextPhoneFunction : BaseFunction
    {
        internal IsValidTextPhoneFunction(params XPathResultType[] args) : base(args)
        {
        }

        public override string FunctionName
        {
            get { return "isValidTextPhone";}
        }

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            var input = ConvertToString(args[0]);
            var returnValue = InvokeImpl(input);
            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, returnValue);
            return returnValue;
        }

        /// <summary>
        /// Characters allowed around the digits; any other character, such as '+' or '.', makes the
        /// check fail.
        /// </summary>
        private static readonly char[] phoneDecorators = {' ', '-', '(', ')', '#', '/'};

        internal static bool InvokeImpl(string input)
        {
            var rtn = false;
            if (!string.IsNullOrWhiteSpace(input))
            {
                // Splitting on the separators and flattening the pieces removes every separator,
                // so "(555) 123-4567" becomes the ten digits 5551234567 and returns true.
                var flattenedInput = input.Split(phoneDecorators).SelectMany(x => x);
                if (flattenedInput.All(x => Char.IsDigit(x)))
                {
                    // Input made only of separators, such as "--", flattens to nothing. All is
                    // true on an empty sequence, but Count is 0, so the result is false.
                    rtn = flattenedInput.Count() >= 10;
                }
            }
            return rtn;
        }

        public override XPathResultType ReturnType
        {
            get { return XPathResultType.Boolean; }
        }

        internal static readonly BaseFunction[] Overloads = new BaseFunction[]
            {
                new IsValidTextPhoneFunction(XPathResultType.NodeSet), 
                new IsValidTextPhoneFunction(XPathResultType.Navigator) 
            };
    }
}

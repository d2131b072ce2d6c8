/*
 * Exposes isValidTextPostal, which matches a string against a letter-digit-letter,
 * digit-letter-digit pattern, ignoring case. Whitespace between the two halves is optional.
 */
using System.Text.RegularExpressions;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace BRINEMEX.DDM.Evaluation.Functions.String
{
    internal class IsValidTextPostalFunction : BaseFunction
    {
        /// <summary>
        /// Matches "K1A 0B1", "k1a0b1" and "K1A   0B1". Any extra leading or trailing character
        /// fails, though $ also lets a single trailing newline through.
        /// </summary>
        private const string postalRegex = @"^[A-Z]\d[A-Z]\s*\d[A-Z]\d$";

        internal IsValidTextPostalFunction(params XPathResultType[] args) : base(args)
        {
        }

        public override string FunctionName
        {
            get { return "isValidTextPostal"; }
        }

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            var input = ConvertToString(args[0]);
            var returnValue = InvokeImpl(input);
            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, returnValue);
            return returnValue;
        }

        public override XPathResultType ReturnType
        {
            get { return XPathResultType.Boolean; }
        }

        internal static bool InvokeImpl(string input)
        {
            // Unlike the sibling checks there is no blank test; a null input makes Regex.IsMatch
            // throw ArgumentNullException.
            return Regex.IsMatch(input, postalRegex, RegexOptions.IgnoreCase);
        }

        internal static readonly BaseFunction[] Overloads = new BaseFunction[]
            {
                new IsValidTextPostalFunction(XPathResultType.NodeSet), 
                new IsValidTextPostalFunction(XPathResultType.Navigator) 
            };
    }
}

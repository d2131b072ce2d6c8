/*
 * Exposes the XPath function isRegexMatch, which tests a string against a regular expression given
 * in the same call. Invoke converts the two or three arguments to strings, traces the call around
 * the work, and hands them to InvokeImpl. InvokeImpl turns an optional flag string into
 * RegexOptions before calling Regex.IsMatch.
 */
using System.Text.RegularExpressions;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace BRINEMEX.DDM.Evaluation.Functions.String
{
    internal class IsRegexMatchFunction : BaseFunction
    {
        internal IsRegexMatchFunction(params XPathResultType[] args) : base(args)
        {
        }

        public override string FunctionName
        {
            get { return "isRegexMatch"; }
        }

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            var input = ConvertToString(args[0]);
            var pattern = ConvertToString(args[1]);
            // Only the three-argument overloads supply a flag string; with two arguments options
            // stays null and the match runs with RegexOptions.None.
            var options = (args.Length > 2) ? ConvertToString(args[2]) : null;
            var returnValue = InvokeImpl(input, pattern, options);
            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, returnValue);
            return returnValue;
        }

        /// <summary>
        /// Each flag character ORs in one option and unknown characters are skipped, so "im" yields
        /// IgnoreCase | Multiline, "iq" yields just IgnoreCase, and repeating a flag changes
        /// nothing.
        /// </summary>
        internal static bool InvokeImpl(string input, string pattern, string options  = null)
        {
            RegexOptions opts = RegexOptions.None;
            if (options != null)
            {
                foreach (var o in options.ToCharArray())
                {
                    switch (o)
                    {
                        case 's':
                            opts |= RegexOptions.Singleline;
                            break;
                        case 'm':
                            opts |= RegexOptions.Multiline;
                            break;
                        case 'i':
                            opts |= RegexOptions.IgnoreCase;
                            break;
                        case 'x':
                            opts |= RegexOptions.IgnorePatternWhitespace;
                            break;
                        default:
                            break;
                    }
                }
            }
            // A null input or pattern makes Regex.IsMatch throw ArgumentNullException, and a
            // malformed pattern throws ArgumentException; neither is caught here.
            return Regex.IsMatch(input, pattern, opts);
        }

        public override XPathResultType ReturnType
        {
            get { return XPathResultType.Boolean; }
        }
        
        /// <summary>
        /// One instance per accepted argument-type list: two lists take input and pattern, and two
        /// also take the flag string.
        /// </summary>
        internal static readonly BaseFunction[] Overloads = new BaseFunction[]
            {
                new IsRegexMatchFunction(XPathResultType.Navigator, XPathResultType.Navigator),
                new IsRegexMatchFunction(XPathResultType.NodeSet, XPathResultType.Navigator),

                new IsRegexMatchFunction(XPathResultType.Navigator, XPathResultType.Navigator, XPathResultType.Navigator),
                new IsRegexMatchFunction(XPathResultType.NodeSet, XPathResultType.Navigator, XPathResultType.Navigator)
                    
            };

    }
}

/*
 * Exposes isValidTextEmail, which checks that a string looks like an e-mail address. InvokeImpl
 * first rewrites the text after the @ into its ASCII IDN form through DomainMapper, then matches
 * the whole result against _EmailRegex ignoring case. Null or blank input gives false, and so does
 * any exception.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace BRINEMEX.DDM.Evaluation.Functions.String
{
    internal class IsValidTextEmailFunction : BaseFunction
    {

        internal IsValidTextEmailFunction(params XPathResultType[] args) : base(args)
        {
        }

        public override string FunctionName
        {
            get { return "isValidTextEmail"; }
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
        /// Group 1 is the @ and group 2 is the rest of the line after it, which DomainMapper
        /// converts.
        /// </summary>
        private const string _DomainRegex = @"(@)(.+)$";
        /// <summary>
        /// Accepts a local part that is either quoted, or unquoted with word characters and
        /// permitted symbols, no doubled dots, and ending in a letter, digit or underscore. The
        /// domain is either a bracketed dotted IPv4 literal or dot-separated labels whose last
        /// label is 2 to 24 characters long.
        /// </summary>
        private const string _EmailRegex = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z_]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z_])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z_][-\w]*[0-9a-z_]*\.)+[a-z0-9_][\-a-z0-9_]{0,22}[a-z0-9_]))$";


        internal static bool InvokeImpl(string input)
        {
            var rtn = false;
            if(!string.IsNullOrWhiteSpace(input))
            {
                try
                {
                    // The catch turns failures, such as IdnMapping.GetAscii rejecting a domain
                    // name with ArgumentException, into false.
                    rtn = Regex.IsMatch(Regex.Replace(input, _DomainRegex, DomainMapper, RegexOptions.None), _EmailRegex, RegexOptions.IgnoreCase);
                }
                catch (Exception)
                {
                    rtn = false;
                }
            }
            return rtn;
        }

        /// <summary>
        /// Converts a Unicode domain to its Punycode ASCII form with default IdnMapping settings
        /// and joins it back after the captured @, so a domain with non-ASCII letters becomes an
        /// xn-- label that the ASCII-only regex can match.
        /// </summary>
        private static string DomainMapper(Match match)
        {
            // IdnMapping class with default property values.
            var idn = new IdnMapping();
            var domainName = match.Groups[2].Value;
            domainName = idn.GetAscii(domainName);
            return string.Format("{0}{1}", match.Groups[1].Value, domainName);
        }


        public override XPathResultType ReturnType
        {
            get { return XPathResultType.Boolean; }
        }

        internal static readonly BaseFunction[] Overloads = new BaseFunction[]
            {
                new IsValidTextEmailFunction(XPathResultType.NodeSet), 
                new IsValidTextEmailFunction(XPathResultType.Navigator) 
            };

    }
}

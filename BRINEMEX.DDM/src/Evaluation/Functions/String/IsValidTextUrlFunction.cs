/*
 * Exposes isValidTextUrl, which accepts only absolute http or https URLs whose original text is
 * well formed. Invoke converts its argument to a string, traces the call and returns InvokeImpl's
 * result.
 */
using System;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace BRINEMEX.DDM.Evaluation.Functions.String
{
    internal class IsValidTextUrlFunction : BaseFunction
    {
        internal IsValidTextUrlFunction(params XPathResultType[] args) : base(args)
        {
        }

        public override string FunctionName
        {
            get { return "isValidTextUrl"; }
        }

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            var input = ConvertToString(args[0]);
            var returnValue = InvokeImpl(input);
            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, returnValue);
            return returnValue;
        }

        internal static bool InvokeImpl(string input)
        {
            var rtn = false;
            if (!string.IsNullOrWhiteSpace(input))
            {
                Uri myUri = null;
                if (Uri.TryCreate(input, UriKind.Absolute, out myUri))
                {
                    // Uri.Scheme is lower case, so an upper-case HTTP prefix still hits the http
                    // case. ftp, mailto, file and any other scheme fall to default and return
                    // false.
                    var scheme = myUri.Scheme;
                    switch (scheme)
                    {
                        case "http":
                        case "https":
                        {
                            // IsWellFormedOriginalString checks the text as typed, so a string
                            // that parses but holds characters needing escaping, such as a space,
                            // returns false.
                            rtn = myUri.IsWellFormedOriginalString();
                            break;
                        }
                        default:
                            break;
                    }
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
            new IsValidTextUrlFunction(XPathResultType.NodeSet),
            new IsValidTextUrlFunction(XPathResultType.Navigator)
        };
    }
}

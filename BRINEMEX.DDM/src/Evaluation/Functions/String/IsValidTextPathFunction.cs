/*
 * Exposes isValidTextPath, which accepts a string only if it parses as an absolute URI whose
 * scheme is file. Invoke converts its argument to a string, traces the call and returns
 * InvokeImpl's result.
 */
using System;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace BRINEMEX.DDM.Evaluation.Functions.String
{
    internal class IsValidTextPathFunction : BaseFunction
    {
        internal IsValidTextPathFunction(params XPathResultType[] args) : base(args)
        {
        }

        public override string FunctionName
        {
            get { return "isValidTextPath"; }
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
                // Relative paths fail the absolute parse and return false. On Windows, a rooted
                // path such as C:\data\a.txt parses as a file URI, while http and other schemes
                // parse but fail IsFile.
                rtn = Uri.TryCreate(input, UriKind.Absolute, out myUri);

                if (rtn)
                {
                    rtn = myUri.IsFile;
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
                new IsValidTextPathFunction(XPathResultType.NodeSet), 
                new IsValidTextPathFunction(XPathResultType.Navigator) 
            };
    }
}

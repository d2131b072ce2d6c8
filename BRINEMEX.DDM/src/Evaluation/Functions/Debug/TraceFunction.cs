/*
 * Writes its argument to the diagnostics trace as an information message and yields null, so it
 * can sit in an expression just for its logging.
 */
using System;
using System.Linq;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace BRINEMEX.DDM.Evaluation.Functions.Debug
{
    class TraceFunction : BaseFunction
    {
        #region public
        internal TraceFunction(params XPathResultType[] args) : base(args) { }

        internal static readonly BaseFunction[] Overloads = new BaseFunction[] {
            new TraceFunction(XPathResultType.Any)
        };

        public override string FunctionName { get => "trace"; }
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            string result = NULL;

            // A node set is logged as its node values joined by ", ", or as "<null>" when it is
            // empty. Any other argument is logged through ToString, with null shown as "<null>".
            XPathNodeIterator arg0 = args[0] as XPathNodeIterator;
            if (arg0 != null)
            {
                if (arg0.Count > 0)
                {
                    result = System.String.Join(ARG_SEP, arg0.OfType<XPathNavigator>().Select(x => { return x.Value; }));
                }
            }
            else if (args != null)
            {
                result = System.String.Join(ARG_SEP, args.Select(x => { return (x == null) ? NULL : x.ToString(); }));
            }

            DataDiagnosticsManager.Trace.WriteInformation(result);
            // Returns null after logging, so tracing adds no value to the enclosing expression.
            return null;
        }

        public override XPathResultType ReturnType { get => XPathResultType.Any; }
        #endregion public

        #region private
        private const string ARG_SEP = ", ";
        private const string NULL = "<null>";
        #endregion private
    }
}

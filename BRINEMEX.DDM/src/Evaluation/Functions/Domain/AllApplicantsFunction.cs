/*
 * Returns the A children of the document root as a node set, whatever the context node is. It
 * takes no arguments, and applicant selection calls InvokeImpl directly.
 */
using System.Linq;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace BRINEMEX.DDM.Evaluation.Functions.Domain
{
    class AllApplicantsFunction : BaseFunction
    {
        #region public
        public override string FunctionName { get; } = "allApplicants";
        public override XPathResultType ReturnType { get; } = XPathResultType.NodeSet;

        protected AllApplicantsFunction(params XPathResultType[] args) : base(args) { }

        internal static readonly BaseFunction[] Overloads = new BaseFunction[] {
            new AllApplicantsFunction()
        };

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            XPathNodeIterator result = InvokeImpl(docContext);
            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, result);
            return result;
        }
        #endregion public

        internal static XPathNodeIterator InvokeImpl(XPathNavigator docContext)
        {
            XPathNodeIterator results = null;
            if ( docContext != null )
            {
                // Works on a clone, so moving to the root leaves the caller's navigator where it
                // was.
                XPathNavigator nav = docContext.Clone();
                nav.MoveToRoot();
                results = nav.Select("child::A");
            }

            // With no context, an empty iterator is returned rather than null, so callers can
            // enumerate without checks.
            if (results == null)
                results = EmptyNodeIterator.GetEmpty();

            return results;
        }
    }
}

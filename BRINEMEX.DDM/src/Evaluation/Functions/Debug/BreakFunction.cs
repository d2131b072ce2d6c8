/*
 * Pauses in an attached debugger when it is evaluated and otherwise does nothing; it takes no
 * arguments and yields null.
 */
using System.Xml.Xsl;
using System.Xml.XPath;

namespace BRINEMEX.DDM.Evaluation.Functions.Debug
{
    class BreakFunction : BaseFunction
    {
        #region public
        public override string FunctionName { get => "break"; }
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            // The check keeps evaluation running unchanged when no debugger is present.
            if (System.Diagnostics.Debugger.IsAttached)
                System.Diagnostics.Debugger.Break();
            return null;
        }

        public override XPathResultType ReturnType { get => XPathResultType.Error; }

        public BreakFunction() : base() { }

        internal static readonly BaseFunction[] Overloads = new BaseFunction[] {
            new BreakFunction()
        };
        #endregion public
    }
}

/*
 * Asks for a debugger to attach each time it is evaluated, even when none is running, then yields
 * null; it takes no arguments.
 */
using System.Xml.Xsl;
using System.Xml.XPath;

namespace BRINEMEX.DDM.Evaluation.Functions.Debug
{
    class ForceBreakFunction : BaseFunction
    {
        #region public
        public override string FunctionName { get => "forceBreak"; }
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            // When a debugger is already attached, Launch does nothing, so no break happens here.
            System.Diagnostics.Debugger.Launch();
            return null;
        }

        public override XPathResultType ReturnType { get => XPathResultType.Error; }

        public ForceBreakFunction() : base() { }

        internal static readonly BaseFunction[] Overloads = new BaseFunction[] {
            new ForceBreakFunction()
        };
        #endregion public
    }
}

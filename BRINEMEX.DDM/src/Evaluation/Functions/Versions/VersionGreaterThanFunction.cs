/*
 * Registers the XPath function versionGreaterThan on top of VersionCompareFunction. InvokeImpl
 * returns true when Compare gives a positive result for arg0 against arg1.
 */
using System.Xml.XPath;

namespace BRINEMEX.DDM.Evaluation.Functions.Versions
{
    internal class VersionGreaterThanFunction : VersionCompareFunction
    {
        internal VersionGreaterThanFunction(params XPathResultType[] args) : base(args)
        {
        }

        public override bool InvokeImpl(System.Version arg0, System.Version arg1)
        {
            return Compare(arg0, arg1) > 0;
        }

        public override string FunctionName
        {
            get { return "versionGreaterThan"; }
        }
    }
}

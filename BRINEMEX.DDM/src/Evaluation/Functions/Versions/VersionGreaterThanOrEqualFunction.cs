/*
 * Registers the XPath function versionGreaterThanOrEqual on top of VersionCompareFunction.
 * InvokeImpl returns true when Compare gives zero or a positive result for arg0 against arg1.
 */
using System.Xml.XPath;

namespace BRINEMEX.DDM.Evaluation.Functions.Versions
{
    internal class VersionGreaterThanOrEqualFunction : VersionCompareFunction
    {
        internal VersionGreaterThanOrEqualFunction(params XPathResultType[] args) : base(args)
        {
        }

        public override bool InvokeImpl(System.Version arg0, System.Version arg1)
        {
            return Compare(arg0, arg1) >= 0;
        }

        public override string FunctionName
        {
            get { return "versionGreaterThanOrEqual"; }
        }
    }
}

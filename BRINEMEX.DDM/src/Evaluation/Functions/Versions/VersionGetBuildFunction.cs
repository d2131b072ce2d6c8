/*
 * Implements versionGetBuild, which returns the build field of a version taken from a node set or
 * a plain value. The result is null when the argument does not convert to a version.
 * System.Version reports -1 for a build field that is absent, so "1.2" gives -1 while "1.2.7"
 * gives 7.
 */
using BRINEMEX.Infrastructure.DDM;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace BRINEMEX.DDM.Evaluation.Functions.Versions
{
    internal class VersionGetBuildFunction : BaseFunction
    {
        internal VersionGetBuildFunction(params XPathResultType[] args) : base(args) { }

        #region BaseFunction

        public override string FunctionName => "versionGetBuild";

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            object r = null;

            var v = ConvertToVersion(args[0]);
            if (v != null)
            {
                // Unlike the comparison functions, no trace calls wrap this lookup.
                r = v.Build;
            }

            return r;
        }

        public override XPathResultType ReturnType => XPathResultType.Number;

        #endregion

        /// <summary>
        /// Registers one overload per accepted argument type, so a node and a literal are both
        /// allowed.
        /// </summary>
        internal static readonly BaseFunction[] Overloads =
        {
            new VersionGetBuildFunction(new XPathResultType[] { XPathResultType.NodeSet }),
            new VersionGetBuildFunction(new XPathResultType[] { XPathResultType.Navigator }),
        };
    }
}

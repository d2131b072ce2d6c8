/*
 * Implements versionGetMajor, which returns the first field of a version read from a node set or a
 * plain value. For example, "3.1.4" gives 3. The result is null when the argument does not convert
 * to a version.
 */
using BRINEMEX.Infrastructure.DDM;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace BRINEMEX.DDM.Evaluation.Functions.Versions
{
    internal class VersionGetMajorFunction : BaseFunction
    {
        internal VersionGetMajorFunction(params XPathResultType[] args) : base(args) { }

        #region BaseFunction

        public override string FunctionName => "versionGetMajor";

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            object r = null;

            var v = ConvertToVersion(args[0]);
            if (v != null)
            {
                // Major is always present in a System.Version, so for any converted version this
                // is a non-negative number.
                r = v.Major;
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
            new VersionGetMajorFunction(new XPathResultType[] { XPathResultType.NodeSet }),
            new VersionGetMajorFunction(new XPathResultType[] { XPathResultType.Navigator }),
        };
    }
}

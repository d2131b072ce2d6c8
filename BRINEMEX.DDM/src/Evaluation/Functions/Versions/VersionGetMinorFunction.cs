/*
 * Implements versionGetMinor, which returns the second field of a version read from a node set or
 * a plain value. For example, "3.1.4" gives 1. The result is null when the argument does not
 * convert to a version.
 */
using BRINEMEX.Infrastructure.DDM;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace BRINEMEX.DDM.Evaluation.Functions.Versions
{
    internal class VersionGetMinorFunction : BaseFunction
    {
        internal VersionGetMinorFunction(params XPathResultType[] args) : base(args) { }

        #region BaseFunction

        public override string FunctionName => "versionGetMinor";

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            object r = null;

            var v = ConvertToVersion(args[0]);
            if (v != null)
            {
                // Minor is always present in a System.Version, so for any converted version this
                // is a non-negative number.
                r = v.Minor;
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
            new VersionGetMinorFunction(new XPathResultType[] { XPathResultType.NodeSet }),
            new VersionGetMinorFunction(new XPathResultType[] { XPathResultType.Navigator }),
        };
    }
}

using BRINEMEX.Infrastructure.DDM;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace BRINEMEX.DDM.Evaluation.Functions.Versions
{
    internal class VersionGetRevisionFunction : BaseFunction
    {
        internal VersionGetRevisionFunction(params XPathResultType[] args) : base(args) { }

        #region BaseFunction

        public override string FunctionName => "versionGetRevision";

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            object r = null;

            var v = ConvertToVersion(args[0]);
            if (v != null)
            {
                // Callers must treat -1 as "no revision", which is distinct from the null returned
                // when conversion fails.
                r = v.Revision;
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
            new VersionGetRevisionFunction(new XPathResultType[] { XPathResultType.NodeSet }),
            new VersionGetRevisionFunction(new XPathResultType[] { XPathResultType.Navigator }),
        };
    }
}

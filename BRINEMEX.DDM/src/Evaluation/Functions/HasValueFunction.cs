/*
 * Implements the boolean XPath extension function hasValue. A node-set argument is true when any
 * of its nodes that are IDDMDocumentNavigator instances report HasData. Any other argument is
 * turned into a string and is true when that string has non-whitespace text. Both registered
 * overloads share the same Invoke.
 */
using System.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.DDM.Evaluation.Functions
{
    internal class HasValueFunction : BaseFunction
    {
        internal HasValueFunction(params XPathResultType[] args) : base(args) { }

        public override string FunctionName
        {
            get { return "hasValue"; }
        }

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            bool result = false;

            var iterator = args[0] as XPathNodeIterator;
            if (iterator != null)
            {
                // OfType skips nodes that are not IDDMDocumentNavigator, so an empty node-set, or
                // one with only plain navigators, gives false; Any stops at the first node with
                // data.
                result = iterator.OfType<IDDMDocumentNavigator>().Any(x => x.HasData);
            }
            else
            {
                // The Navigator overload lands here because a navigator is not a node iterator;
                // text such as " " counts as no value and gives false.
                result = !string.IsNullOrWhiteSpace(ConvertToString(args[0]));
            }

            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, result);
            return result;
        }

        public override XPathResultType ReturnType
        {
            get { return XPathResultType.Boolean; }
        }

        internal static readonly BaseFunction[] Overloads = new BaseFunction[] {
            new HasValueFunction(
                XPathResultType.NodeSet
                ),
            new HasValueFunction(
                XPathResultType.Navigator
                )
        };
    }
}

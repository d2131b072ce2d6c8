/*
 * Implements countEnumInstanceNot, the complement of countEnumInstance: it counts the nodes of a
 * node set whose enum value is not among the listed codes. The Overloads table covers one to ten
 * numeric code arguments after the node set. Invoke follows the same steps: it converts the codes,
 * collects the enum values, traces them and counts.
 */
using System.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.DDM.Evaluation.Functions
{
    internal class CountEnumInstanceNotFunction : BaseFunction
    {
        public override string FunctionName { get; } = "countEnumInstanceNot";

        #region Overloads

        /// <summary>
        /// The entries differ only in how many trailing Number arguments they take, from one to
        /// ten, so a call with more codes matches none of them.
        /// </summary>
        internal static readonly BaseFunction[] Overloads =
        {
            new CountEnumInstanceNotFunction(XPathResultType.NodeSet, XPathResultType.Number),
            new CountEnumInstanceNotFunction(XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number),
            new CountEnumInstanceNotFunction(XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new CountEnumInstanceNotFunction(XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new CountEnumInstanceNotFunction(XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new CountEnumInstanceNotFunction(XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new CountEnumInstanceNotFunction(XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new CountEnumInstanceNotFunction(XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new CountEnumInstanceNotFunction(XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new CountEnumInstanceNotFunction(XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
        };

        #endregion //Overloads

        #region Constructors

        internal CountEnumInstanceNotFunction(params XPathResultType[] args) : base(args)
        { }

        #endregion //Constructors

        #region Public Members

        /// <summary>
        /// Example: nodes with enum values 2, 5, 2 and 7, with code 2, give 2 (for 5 and 7). Nodes
        /// without data or without an enum value are excluded first, so they are not counted as
        /// mismatches. A first argument that is not a node iterator gives 0.
        /// </summary>
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);

            var countTotal = 0;
            var it = args[0] as XPathNodeIterator;
            if (it != null)
            {
                // If every code argument fails the ushort conversion, the list is empty and every
                // node that has an enum value counts.
                var enumsToCount = args.Skip(1).Select(x => x.ConvertToUShort()).Where(x => x.HasValue).Select(x => x.Value).ToArray();

                var availableEnums = it.OfType<IDDMDocumentNavigator>()
                    .Where(x => x.HasData).Select(x => x.GetEnumValue()).Where(x => x.HasValue).Select(x => x.Value);

                DataDiagnosticsManager.Trace.WriteVerbose(0, FunctionName + " found: '" + string.Join (",", availableEnums.ToArray()) + "'");

                countTotal = availableEnums.Count(x => !enumsToCount.Contains(x));
            }

            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, countTotal);
            return countTotal;
        }

        public override XPathResultType ReturnType => XPathResultType.Number;

        #endregion //Public Members
    }
}

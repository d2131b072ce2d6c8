/*
 * Implements the XPath function countEnumInstance, which counts the nodes of a node set whose enum
 * value is listed among the call's remaining arguments. The Overloads table registers one
 * signature for each length from one to ten numeric arguments after the node set, since each
 * instance accepts exactly its declared count. Invoke converts those numbers to ushort codes,
 * reads each navigator's enum value, traces what it found and returns the count as a number.
 */
using System.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.DDM.Evaluation.Functions
{
    internal class CountEnumInstanceFunction : BaseFunction
    {
        public override string FunctionName { get; } = "countEnumInstance";

        #region Overloads

        /// <summary>
        /// The entries differ only in how many trailing Number arguments they take, so a call with
        /// more than ten codes matches none of them.
        /// </summary>
        internal static readonly BaseFunction[] Overloads =
        {
            new CountEnumInstanceFunction(XPathResultType.NodeSet, XPathResultType.Number),
            new CountEnumInstanceFunction(XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number),
            new CountEnumInstanceFunction(XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new CountEnumInstanceFunction(XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new CountEnumInstanceFunction(XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new CountEnumInstanceFunction(XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new CountEnumInstanceFunction(XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new CountEnumInstanceFunction(XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new CountEnumInstanceFunction(XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new CountEnumInstanceFunction(XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
        };

        #endregion //Overloads

        #region Constructors

        internal CountEnumInstanceFunction(params XPathResultType[] args) : base(args)
        { }

        #endregion //Constructors

        #region Public Members

        /// <summary>
        /// Example: nodes holding enum values 2, 5, 2 and 7, with codes 2 and 7, give 3. Each
        /// matching node counts once, and repeating a code in the arguments adds nothing. If the
        /// first argument is not a node iterator, the result is 0.
        /// </summary>
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);

            var countTotal = 0;
            var it = args[0] as XPathNodeIterator;

            if (it != null)
            {
                // Arguments that do not convert to a ushort are dropped rather than failing the
                // call. A call whose codes all fail counts nothing.
                var enumsToCount = args.Skip(1).Select(x => x.ConvertToUShort()).Where(x => x.HasValue).Select(x => x.Value).ToArray();

                // Nodes without data, or without an enum value, are filtered out before counting,
                // so they never count.
                var availableEnums = it.OfType<IDDMDocumentNavigator>()
                    .Where(x => x.HasData).Select(x => x.GetEnumValue()).Where(x => x.HasValue).Select(x => x.Value);

                DataDiagnosticsManager.Trace.WriteVerbose(0,FunctionName + " found: '" + string.Join(",", availableEnums.ToArray()) + "'");

                countTotal = availableEnums.Count(x => enumsToCount.Contains(x));
            }

            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, countTotal);
            return countTotal;
        }

        public override XPathResultType ReturnType => XPathResultType.Number;

        #endregion //Public Members
    }
}

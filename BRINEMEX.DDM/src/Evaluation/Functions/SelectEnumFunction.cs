/*
 * Filters a node-set by each node's enum value, keeping either the nodes whose value is among the
 * given integer codes or those whose value is not. One class backs two XPath function names: the
 * Overloads array holds one instance per name and argument count, and the name stored at
 * construction fixes the mode that Invoke uses. Invoke reads the first argument as a node iterator
 * and turns the remaining arguments into integer codes. It wraps the matching document navigators
 * in a DDMDocumentIterator, with trace calls before and after.
 */
using System;
using System.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.DDM.Evaluation.Functions
{
    internal class SelectEnumFunction : BaseFunction
    {
        /// <summary>
        /// The switch in Invoke compares against these constants, while Overloads passes string
        /// literals, so an entry whose literal differs from both names throws NotSupportedException
        /// when called, not when built.
        /// </summary>
        private const string _FNSelectIncludeEnum = "selectIncludeEnum";
        private const string _FNSelectExcludeEnum = "selectExcludeEnum";

        /// <summary>
        /// The return type stays a node-set in every case, including when nothing matches.
        /// </summary>
        public override XPathResultType ReturnType { get; } = XPathResultType.NodeSet;

        /// <summary>
        /// The name is stored without checking, and the parameter types go to the base, with a
        /// node-set first and then only numbers in every overload.
        /// </summary>
        protected SelectEnumFunction(string fnName, params XPathResultType[] args) : base(args)
        {
            FunctionName = fnName;
        }

        /// <summary>
        /// Get-only and set once in the constructor, so an instance's include or exclude mode never
        /// changes after creation.
        /// </summary>
        public override string FunctionName { get; }

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            // Assigned only inside the non-empty branch below, where the filter uses it.
            int[] enumsToSelect;
            // The trace records the raw arguments before any conversion to codes.
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            XPathNodeIterator result = null;
            // The switch below overwrites this initial value on every path that does not throw.
            bool incl = true;
            // One class serves both names; the registered name alone picks include or exclude, and
            // any other name throws.
            switch (FunctionName)
            {
                // Example: selectIncludeEnum(nodes, 2, 5) over nodes with enum values 1, 2 and 5
                // keeps the nodes with 2 and 5; a repeated code such as 2, 2 has the same effect
                // as a single 2, since only membership is tested.
                case _FNSelectIncludeEnum: incl = true; break;
                // Example: selectExcludeEnum(nodes, 2, 5) over the same nodes with values 1, 2 and
                // 5 keeps only the node with 1.
                case _FNSelectExcludeEnum: incl = false; break;
                default: throw new NotSupportedException(FunctionName);
            }
            // Items in the node-set that are not IDDMDocumentNavigator are later skipped by
            // OfType, so they never reach the result even when they would match a code.
            var iterator = args[0] as XPathNodeIterator;
            // An empty or non-node first argument skips the filtering and falls through to the
            // empty result below.
            if (iterator != null && iterator.Count > 0)
            {
                // Codes that do not convert to an integer are dropped rather than failing the
                // call; with none left, include selects nothing and exclude keeps every node that
                // has an enum value.
                enumsToSelect = args.Skip(1).Select(x => ConvertToInteger(x)).Where(x => x.HasValue).Select(x => x.Value).ToArray();
                // Nodes with no enum value are dropped in both modes, so exclude never returns
                // them either.
                result = new DDMDocumentIterator(
                                iterator.OfType<IDDMDocumentNavigator>()
                                                    .Select(n => new {n = n, e = n.GetEnumValue() })
                                                    .Where(a => a.e.HasValue)
                                                    .Select(a => new { n = a.n, v = a.e.Value, selected = incl ? enumsToSelect.Contains(a.e.Value) : !enumsToSelect.Contains(a.e.Value) })
                                                    .Where(x => x.selected)
                                                    .Select(x => x.n)
                                                    );
            }

            // Callers always get an iterator, never null.
            result = result ?? EmptyNodeIterator.GetEmpty();

            // The trace records the final iterator, which is the empty one when no filtering ran.
            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, result);
            return result;
        }

        /// <summary>
        /// XPath overloads are matched by argument count, so each count from one to ten codes is
        /// listed for both names; an eleventh code has no matching overload.
        /// </summary>
        internal static readonly BaseFunction[] Overloads = new BaseFunction[] {
            new SelectEnumFunction("selectIncludeEnum", XPathResultType.NodeSet, XPathResultType.Number),
            new SelectEnumFunction("selectIncludeEnum", XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number),
            new SelectEnumFunction("selectIncludeEnum", XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new SelectEnumFunction("selectIncludeEnum", XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new SelectEnumFunction("selectIncludeEnum", XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new SelectEnumFunction("selectIncludeEnum", XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new SelectEnumFunction("selectIncludeEnum", XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new SelectEnumFunction("selectIncludeEnum", XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new SelectEnumFunction("selectIncludeEnum", XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new SelectEnumFunction("selectIncludeEnum", XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),

            new SelectEnumFunction("selectExcludeEnum", XPathResultType.NodeSet, XPathResultType.Number),
            new SelectEnumFunction("selectExcludeEnum", XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number),
            new SelectEnumFunction("selectExcludeEnum", XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new SelectEnumFunction("selectExcludeEnum", XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new SelectEnumFunction("selectExcludeEnum", XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new SelectEnumFunction("selectExcludeEnum", XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new SelectEnumFunction("selectExcludeEnum", XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new SelectEnumFunction("selectExcludeEnum", XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new SelectEnumFunction("selectExcludeEnum", XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number),
            new SelectEnumFunction("selectExcludeEnum", XPathResultType.NodeSet, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number, XPathResultType.Number)
        };
    }

}

/*
 * Implements the boolean XPath functions that compare two versions. Invoke converts both arguments
 * with ConvertToVersion, traces the converted pair, and hands them to the subclass's InvokeImpl.
 * The static Compare orders a missing version before any present one. Overloads registers each of
 * the five comparison classes for all four combinations of NodeSet and Navigator argument types,
 * so either argument may be a node or a plain value.
 */
using BRINEMEX.Infrastructure.DDM;
using System;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace BRINEMEX.DDM.Evaluation.Functions.Versions
{
    internal abstract class VersionCompareFunction : BaseFunction
    {
        /// <summary>
        /// Receives the already converted versions. Either one may be null when conversion failed,
        /// so implementations should go through Compare rather than calling CompareTo directly.
        /// </summary>
        public abstract bool InvokeImpl(System.Version arg0, System.Version arg1);

        private VersionCompareFunction() : base(new XPathResultType[] { }) { }

        protected VersionCompareFunction(params XPathResultType[] args):base(args) { }

        #region BaseFunction

        /// <summary>
        /// Reads exactly args[0] and args[1]. The overload table guarantees two arguments for every
        /// registered instance.
        /// </summary>
        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);

            System.Version arg0 = ConvertToVersion(args[0]);
            System.Version arg1 = ConvertToVersion(args[1]);

            DataDiagnosticsManager.Trace.WriteVerbose(0, "--> {0}({1},{2})", FunctionName, arg0, arg1);

            object r = InvokeImpl(arg0, arg1);

            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, r);

            return r;
        }

        /// <summary>
        /// Returns a negative, zero or positive result. Null counts as lowest and two nulls count
        /// as equal. For example, (null, 1.0) gives -1, (1.0, null) gives 1, and (null, null) gives
        /// 0.
        /// </summary>
        public static int Compare(System.Version arg0, System.Version arg1)
        {
            int r = 0;
            if (arg0 == null)
            {
                r = arg1 == null ? 0 : -1;
            }
            else if (arg1 == null)
            {
                r = 1;
            }
            else
            {
                // System.Version compares field by field, and an absent field (-1) sorts before 0.
                // So 1.2 is less than 1.10, and 1.0 is less than 1.0.0.
                r = arg0.CompareTo(arg1);
            }
            return r;
        }

        public override XPathResultType ReturnType => XPathResultType.Boolean;

        #endregion

        /// <summary>
        /// Every combination of argument types resolves to the same class. So versionEqual(node,
        /// 'x') and versionEqual('x', node) both work.
        /// </summary>
        internal static readonly BaseFunction[] Overloads =
        {
            new VersionEqualFunction(new XPathResultType[]{ XPathResultType.Navigator, XPathResultType.Navigator }),
            new VersionEqualFunction(new XPathResultType[]{ XPathResultType.NodeSet, XPathResultType.Navigator }),
            new VersionEqualFunction(new XPathResultType[]{ XPathResultType.Navigator, XPathResultType.NodeSet }),
            new VersionEqualFunction(new XPathResultType[]{ XPathResultType.NodeSet, XPathResultType.NodeSet }),
            new VersionGreaterThanFunction(new XPathResultType[]{ XPathResultType.Navigator, XPathResultType.Navigator }),
            new VersionGreaterThanFunction(new XPathResultType[]{ XPathResultType.NodeSet, XPathResultType.Navigator }),
            new VersionGreaterThanFunction(new XPathResultType[]{ XPathResultType.Navigator, XPathResultType.NodeSet }),
            new VersionGreaterThanFunction(new XPathResultType[]{ XPathResultType.NodeSet, XPathResultType.NodeSet }),
            new VersionGreaterThanOrEqualFunction(new XPathResultType[]{ XPathResultType.Navigator, XPathResultType.Navigator }),
            new VersionGreaterThanOrEqualFunction(new XPathResultType[]{ XPathResultType.NodeSet, XPathResultType.Navigator }),
            new VersionGreaterThanOrEqualFunction(new XPathResultType[]{ XPathResultType.Navigator, XPathResultType.NodeSet }),
            new VersionGreaterThanOrEqualFunction(new XPathResultType[]{ XPathResultType.NodeSet, XPathResultType.NodeSet }),
            new VersionLessThanFunction(new XPathResultType[]{ XPathResultType.Navigator, XPathResultType.Navigator }),
            new VersionLessThanFunction(new XPathResultType[]{ XPathResultType.NodeSet, XPathResultType.Navigator }),
            new VersionLessThanFunction(new XPathResultType[]{ XPathResultType.Navigator, XPathResultType.NodeSet }),
            new VersionLessThanFunction(new XPathResultType[]{ XPathResultType.NodeSet, XPathResultType.NodeSet }),
            new VersionLessThanOrEqualFunction(new XPathResultType[]{ XPathResultType.Navigator, XPathResultType.Navigator }),
            new VersionLessThanOrEqualFunction(new XPathResultType[]{ XPathResultType.NodeSet, XPathResultType.Navigator }),
            new VersionLessThanOrEqualFunction(new XPathResultType[]{ XPathResultType.Navigator, XPathResultType.NodeSet }),
            new VersionLessThanOrEqualFunction(new XPathResultType[]{ XPathResultType.NodeSet, XPathResultType.NodeSet }),
        };

    }

    internal class VersionEqualFunction : VersionCompareFunction
    {
        internal VersionEqualFunction(params XPathResultType[] args) : base(args) { }

        public override bool InvokeImpl(System.Version arg0, System.Version arg1)
        {
            // True also when both versions are missing, because Compare treats two nulls as equal.
            return VersionCompareFunction.Compare(arg0, arg1) == 0;
        }

        public override string FunctionName => "versionEqual";
    }

}

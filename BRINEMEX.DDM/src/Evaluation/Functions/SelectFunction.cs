/*
 * Implements six XPath functions (selectAmount, selectDate, selectDescription, selectEnum,
 * selectFloat, selectInteger) as instances of one class. Each instance is given its name and a
 * ValType by the constructor. Invoke keeps only those document navigators from the node-set
 * argument for which MoveToValue with that ValType returns true. The kept nodes are returned as a
 * DDMDocumentIterator, and an argument that is not a node-set yields an empty iterator.
 */
using System.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.DDM.Evaluation.Functions
{
    internal class SelectFunction : BaseFunction
    {
        private readonly string _FunctionName;

        private const string _FNSelectAmount = "selectAmount";
        private const string _FNSelectDate = "selectDate";
        private const string _FNSelectDescription = "selectDescription";
        private const string _FNSelectEnum = "selectEnum";
        private const string _FNSelectFloat = "selectFloat";
        private const string _FNSelectInteger = "selectInteger";

        protected SelectFunction(string fnName, ValType internalType, params XPathResultType[] args) : base(args)
        {
            _FunctionName = fnName;
            InternalValueType = internalType;
        }

        public override string FunctionName
        {
            get { return _FunctionName; }
        }

        /// <summary>
        /// Set only by the constructor, so each overload instance filters on a single value type
        /// for its whole life.
        /// </summary>
        protected ValType InternalValueType { get; private set; }

        public override object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            DataDiagnosticsManager.Trace.Invoking(FunctionName, args);
            XPathNodeIterator result = null;
            var iterator = args[0] as XPathNodeIterator;
            if (iterator != null)
            {
                // ToList runs the filter, and so each MoveToValue call, once here before tracing
                // and returning, so the iterator wraps a fixed list; nodes that are not
                // IDDMDocumentNavigator, or for which MoveToValue returns false, are dropped.
                result = new DDMDocumentIterator(iterator.OfType<IDDMDocumentNavigator>().Where(node => node != null && node.MoveToValue(InternalValueType)).ToList());
            }
            else
            {
                // A non-iterator argument gives an empty node-set rather than null, so callers
                // always receive an iterator.
                result = EmptyNodeIterator.GetEmpty();
            }

            DataDiagnosticsManager.Trace.Invoked(FunctionName, args, result);
            return result;
        }

        public override XPathResultType ReturnType
        {
            get { return XPathResultType.NodeSet; }
        }

        /// <summary>
        /// Every overload takes exactly one node-set and differs from the others only in its
        /// function name and ValType.
        /// </summary>
        internal static readonly BaseFunction[] Overloads = new BaseFunction[] {
            new SelectFunction(_FNSelectAmount, ValType.Amount, XPathResultType.NodeSet),
            new SelectFunction(_FNSelectDate, ValType.Date, XPathResultType.NodeSet),
            new SelectFunction(_FNSelectDescription, ValType.Description, XPathResultType.NodeSet),
            new SelectFunction(_FNSelectEnum, ValType.Enum, XPathResultType.NodeSet),
            new SelectFunction(_FNSelectFloat, ValType.Float, XPathResultType.NodeSet),
            new SelectFunction(_FNSelectInteger, ValType.Int, XPathResultType.NodeSet)
        };
    }
}

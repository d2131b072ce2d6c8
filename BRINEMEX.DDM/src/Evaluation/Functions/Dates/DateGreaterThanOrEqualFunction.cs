/*
 * Implements dateGreaterThanOrEqual, which is true when BaseDateCompareFunction.Compare ranks the
 * first date equal to or after the second.
 */
using System;
using System.Xml.XPath;
namespace BRINEMEX.DDM.Evaluation.Functions.Dates
{
    internal class DateGreaterThanOrEqualFunction : BaseDateCompareFunction
    {
        internal DateGreaterThanOrEqualFunction(params XPathResultType[] args) : base(args)
        {
        }

        /// <summary>
        /// The ordering of null dates is decided by Compare. A zero or positive result maps to
        /// true.
        /// </summary>
        public override bool InvokeImpl(DateTime? arg0, DateTime? arg1)
        {
            return Compare(arg0, arg1) >= 0;
        }

        public override string FunctionName
        {
            get
            {
                return "dateGreaterThanOrEqual";
            }
        }
        /// <summary>
        /// Each of the two arguments may be a node set or a navigator, giving four overloads.
        /// </summary>
        internal new static readonly BaseFunction[] Overloads = new BaseFunction[] { new DateGreaterThanOrEqualFunction(XPathResultType.NodeSet, XPathResultType.NodeSet), new DateGreaterThanOrEqualFunction(XPathResultType.NodeSet, XPathResultType.Navigator), new DateGreaterThanOrEqualFunction(XPathResultType.Navigator, XPathResultType.NodeSet), new DateGreaterThanOrEqualFunction(XPathResultType.Navigator, XPathResultType.Navigator) };
    }
}

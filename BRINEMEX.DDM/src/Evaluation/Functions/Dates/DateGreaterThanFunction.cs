/*
 * Implements dateGreaterThan, which is true when BaseDateCompareFunction.Compare ranks the first
 * date after the second.
 */
using System;
using System.Xml.XPath;
namespace BRINEMEX.DDM.Evaluation.Functions.Dates
{
    internal class DateGreaterThanFunction : BaseDateCompareFunction
    {
        internal DateGreaterThanFunction(params XPathResultType[] args) : base(args)
        {
        }

        public override string FunctionName
        {
            get
            {
                return "dateGreaterThan";
            }
        }
        /// <summary>
        /// The ordering of null dates is decided by Compare. This override only maps a positive
        /// result to true.
        /// </summary>
        public override bool InvokeImpl(DateTime? arg0, DateTime? arg1)
        {
            return Compare(arg0, arg1) > 0;
        }
        /// <summary>
        /// Each of the two arguments may be a node set or a navigator, giving four overloads.
        /// </summary>
        internal new static readonly BaseFunction[] Overloads = new BaseFunction[] { new DateGreaterThanFunction(XPathResultType.NodeSet, XPathResultType.NodeSet), new DateGreaterThanFunction(XPathResultType.NodeSet, XPathResultType.Navigator), new DateGreaterThanFunction(XPathResultType.Navigator, XPathResultType.NodeSet), new DateGreaterThanFunction(XPathResultType.Navigator, XPathResultType.Navigator) };
    }
}

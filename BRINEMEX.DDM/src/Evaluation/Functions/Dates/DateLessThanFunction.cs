/*
 * Implements dateLessThan, which is true when BaseDateCompareFunction.Compare ranks the first date
 * before the second.
 */
using System;
using System.Xml.XPath;
namespace BRINEMEX.DDM.Evaluation.Functions.Dates
{
    internal class DateLessThanFunction : BaseDateCompareFunction
    {
        internal DateLessThanFunction(params XPathResultType[] args) : base(args)
        {
        }

        /// <summary>
        /// The ordering of null dates is decided by Compare. Only a negative result maps to true.
        /// </summary>
        public override bool InvokeImpl(DateTime? arg0, DateTime? arg1)
        {
            return Compare(arg0, arg1) < 0;
        }

        public override string FunctionName
        {
            get
            {
                return "dateLessThan";
            }
        }
        /// <summary>
        /// Each of the two arguments may be a node set or a navigator, giving four overloads.
        /// </summary>
        internal new static readonly BaseFunction[] Overloads = new BaseFunction[] { new DateLessThanFunction(XPathResultType.NodeSet, XPathResultType.NodeSet), new DateLessThanFunction(XPathResultType.NodeSet, XPathResultType.Navigator), new DateLessThanFunction(XPathResultType.Navigator, XPathResultType.NodeSet), new DateLessThanFunction(XPathResultType.Navigator, XPathResultType.Navigator) };
    }
}

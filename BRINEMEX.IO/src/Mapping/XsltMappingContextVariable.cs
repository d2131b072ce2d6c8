/*
 * Adapts a delegate into an XPath variable whose value is computed from the MappingContext on each
 * evaluation, typed Any unless another type is given.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace BRINEMEX.IO.Mapping
{
    internal class XsltMappingContextVariable : IXsltContextVariable
    {
        public XsltMappingContextVariable(Func<MappingContext, object> evalFunc, XPathResultType type = XPathResultType.Any)
        {
            this.EvalFunc = evalFunc;
            this.VariableType = type;
        }


        public Func<MappingContext, object> EvalFunc { get; private set; }
        /// <summary>
        /// Both flags default to false and are only stored here.
        /// </summary>
        public bool IsLocal { get; set; }
        public bool IsParam { get; set; }
        public XPathResultType VariableType { get; private set; }

        public object Evaluate(XsltContext xsltContext)
        {
            // Only a MappingContext is accepted; any other context throws.
            MappingContext ctx = xsltContext as MappingContext ?? throw new ArgumentException("XsltContext");
            var evalResult = this.EvalFunc?.Invoke(ctx);
            if (evalResult is XPathNodeIterator it)
            {
                // A node-set result is handed out as a clone, so the XPath engine moves a copy and
                // not the iterator the delegate returned.
                return it.Clone();
            }
            return evalResult;
        }
    }
}

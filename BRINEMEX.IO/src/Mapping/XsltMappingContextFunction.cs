/*
 * Adapts a delegate into an XPath extension function that runs with a MappingContext. The shorter
 * constructors wrap simpler delegates into the full form taking context, arguments and document
 * navigator, ignoring the inputs they do not use. The number of declared argument types fixes the
 * arity, and Invoke checks the context type before calling the delegate.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace BRINEMEX.IO.Mapping
{
    internal class XsltMappingContextFunction : IXsltContextFunction
    {
        /// <summary>
        /// No argument types are declared, so this function takes zero arguments.
        /// </summary>
        public XsltMappingContextFunction(Func<object> evalFunc, XPathResultType type) : this((mctx, args, dctx) => evalFunc(), type)
        {

        }

        public XsltMappingContextFunction(Func<MappingContext, object> evalFunc, XPathResultType type) : this((mctx, args, dctx) => evalFunc(mctx), type)
        {

        }
        public XsltMappingContextFunction(Func<MappingContext, object[], object> evalFunc, XPathResultType type, params XPathResultType[] argTypes) : this((mctx, args, dctx) => evalFunc(mctx, args), type, argTypes)
        {

        }
        public XsltMappingContextFunction(Func<MappingContext, object[], XPathNavigator, object> evalFunc, XPathResultType type, params XPathResultType[] argTypes)
        {
            this.EvalFunc = evalFunc;
            this.ReturnType = type;
            // A null argument-type array is treated as no arguments.
            this.ArgTypes = argTypes ?? new XPathResultType[] { };
        }


        public Func<MappingContext, object[], XPathNavigator, object> EvalFunc { get; private set; }

        public int Minargs
        {
            get
            {
                // Min and max are equal, so calls must pass exactly ArgTypes.Length arguments.
                return this.ArgTypes.Length;
            }
        }

        public int Maxargs
        {
            get
            {
                return this.ArgTypes.Length;
            }
        }

        public XPathResultType ReturnType { get; private set; }

        public XPathResultType[] ArgTypes { get; private set; }

        public object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            // Evaluating under any XsltContext that is not a MappingContext throws. A null
            // delegate returns null.
            MappingContext ctx = xsltContext as MappingContext ?? throw new ArgumentException("XsltContext");
            return this.EvalFunc?.Invoke(ctx, args, docContext);
        }
    }
}

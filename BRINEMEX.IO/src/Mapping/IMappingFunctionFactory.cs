/*
 * Collects the XPath functions that mappings can call and finds the one that fits a call. Each
 * function is registered under an optional namespace and a name, together with an evaluator, its
 * XPath return type and, for some overloads, the XPath types of its arguments. Every registration
 * returns an IMappingFunctionFactory, so calls can be chained, and RegisterFunctions takes in the
 * registrations of another factory. ResolveFunction matches on namespace, name and argument types,
 * and each match is exposed through the IXsltContextFunction that XSLT and XPath evaluation works
 * with.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace BRINEMEX.IO.Mapping
{
    /// <summary>
    /// The XPath functions a mapping can call, by namespace, name and argument count.
    /// </summary>
    public interface IMappingFunctionFactory
    {
        IEnumerable<IMappingFunction> FunctionDeclarations { get; }

        /// <summary>
        /// The overloads differ in what the evaluator receives: nothing, the MappingContext, the
        /// context with an object array, or all of those plus an XPathNavigator.
        /// </summary>
        IMappingFunctionFactory RegisterFunction(string name, Func<object> evalFunc, XPathResultType returnType);

        IMappingFunctionFactory RegisterFunction(string namespaceName, string name, Func<object> evalFunc, XPathResultType returnType);

        IMappingFunctionFactory RegisterFunction(string name, Func<MappingContext, object> evalFunc, XPathResultType returnType);

        IMappingFunctionFactory RegisterFunction(string namespaceName, string name, Func<MappingContext, object> evalFunc, XPathResultType returnType);

        /// <summary>
        /// argTypes gives one XPath type for each declared argument, in order.
        /// </summary>
        IMappingFunctionFactory RegisterFunction(string name, Func<MappingContext, object[], object> evalFunc, XPathResultType returnType, params XPathResultType[] argTypes);

        IMappingFunctionFactory RegisterFunction(string namespaceName, string name, Func<MappingContext, object[], object> evalFunc, XPathResultType returnType, params XPathResultType[] argTypes);

        IMappingFunctionFactory RegisterFunction(string name, Func<MappingContext, object[], XPathNavigator, object> evalFunc, XPathResultType returnType, params XPathResultType[] argTypes);

        IMappingFunctionFactory RegisterFunction(string namespaceName, string name, Func<MappingContext, object[], XPathNavigator, object> evalFunc, XPathResultType returnType, params XPathResultType[] argTypes);

        IMappingFunctionFactory RegisterFunctions(IMappingFunctionFactory other);

        /// <summary>
        /// argTypes is part of the lookup key here, alongside the namespace and the name.
        /// </summary>
        IMappingFunction ResolveFunction(string namespaceName, string name, params XPathResultType[] argTypes);
    }

    /// <summary>
    /// One registered XPath function.
    /// </summary>
    public interface IMappingFunction
    {
        string Name { get; }

        string NamespaceName { get; }

        /// <summary>
        /// This is the object an XsltContext hands back when it resolves a function. It carries the
        /// argument counts, the argument and return types, and the Invoke method that XPath
        /// evaluation calls.
        /// </summary>
        IXsltContextFunction Implementation { get; }
    }
}

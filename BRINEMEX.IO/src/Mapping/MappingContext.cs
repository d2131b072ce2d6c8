/*
 * Serves as the XPath context for mapping evaluation, resolving namespace prefixes, custom
 * functions and variables while an expression runs. Construction picks a function factory, either
 * the one supplied or a new default, and registers the built-in now, newGuid, matches and
 * regex-replace functions onto that factory object. Variables live on one stack, and each is
 * tagged with the scope level current when it was pushed. PopScope lowers the level and discards
 * any variable tagged higher, so variables pushed between a PushScope and its PopScope disappear
 * when that scope closes. The fluent setters return the same instance so namespaces, global
 * parameters, a formatter and a diagnostic handler can be chained.
 */
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Xsl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.XPath;
using BRINEMEX.IO.Tools;
using System.Text.RegularExpressions;
using BRINEMEX.Utilities.Tools;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.IO.Mapping
{
	public class MappingContext : XsltContext
    {
        public MappingContext() : this(new NameTable())
        {

        }

        public MappingContext(NameTable table) : this(table, null)
        {

        }

        public MappingContext(IMappingFunctionFactory functionFactory ) : this( new NameTable(), functionFactory)
        {

        }

		/// <summary>
		/// A null table is replaced by a fresh NameTable, so every constructor path ends with a
		/// usable name table and an initialized function factory.
		/// </summary>
		public MappingContext( NameTable table, IMappingFunctionFactory functionFactory ) : base( table ?? new NameTable( ) )
        {
            this.MappingFunctionFactory = InitializeFunctionDeclarations(functionFactory);
        }

        public MappingContext AddNamespaceDeclarations(XElement origin)
        {
            // Walks from the root down to origin, so an inner element's declaration of a prefix is
            // added after an outer one and overrides it; a null origin adds nothing.
            var other = origin?.AncestorsAndSelf().Reverse() ?? Enumerable.Empty<XElement>();
            foreach (var elem in other )
            {
                foreach( var decl in NamespaceResolverBuilder.EnumerateNamespaces(elem) )
                {
                    // A null prefix becomes the empty string, which registers the element's
                    // default namespace.
                    AddNamespace(decl.Prefix ?? string.Empty, decl.Uri);
                }
            }
            return this;
        }

        public XsltArgumentList GlobalParameters { get; } = new XsltArgumentList();

		public MappingContext AddGlobalParameter(string name, object value)
        {
            return AddGlobalParameter(XName.Get(name, string.Empty), value);
        }  
        
        public MappingContext AddGlobalParameter(XName name, object value)
        {
            // A null value is stored as an empty string; XsltArgumentList rejects a second
            // parameter with the same local name and namespace, so each name can be added only
            // once.
            GlobalParameters.AddParam(name.LocalName, name.NamespaceName, value ?? string.Empty);
            return this;
        }

        public IMappingFormatter GlobalFormatter { get; private set; }

		/// <summary>
		/// Only the first non-null formatter is kept; later calls leave GlobalFormatter unchanged
		/// and still return this for chaining.
		/// </summary>
		public MappingContext SetGlobalFormatter(IMappingFormatter formatter)
        {
            if (GlobalFormatter == null)
                GlobalFormatter = formatter;
            return this;
        }

		public override bool Whitespace => false;

        /// <summary>
        /// Returning 0 makes every pair of document URIs compare as equal in document order.
        /// </summary>
        public override int CompareDocument(string baseUri, string nextbaseUri) => 0;

        public override bool PreserveWhitespace(XPathNavigator node) => false;

        // we use a reference counting approach here so the variables in scope are properly unwound.
        internal int ScopeLevel = 1;

		public override void PushScope()
        {
            Interlocked.Increment(ref ScopeLevel);
            base.PushScope();
        }

        public override bool PopScope()
        {
            Interlocked.Decrement(ref ScopeLevel);

            // Only the top of the stack is checked, which works because tags are pushed in
            // non-decreasing order inside nested scopes; e.g. level 2 with variables tagged 1,2,2
            // pops to level 1 and removes both 2s.
            while( _Variables.Any( ) && _Variables.Peek( ).scopeId > ScopeLevel)
                _Variables.Pop();

            return base.PopScope();
        }

        public override IXsltContextFunction ResolveFunction(string prefix, string name, XPathResultType[] ArgTypes)
        {
            // An unknown prefix yields null here, and the factory treats a null namespace as the
            // empty one.
            var ns = LookupNamespace(prefix);
            var fun = ResolveMappingFunction(ns, name, ArgTypes);
            // Returns null when no registered function matches the namespace, name and argument
            // count.
            return fun?.Implementation;
        }

        public override IXsltContextVariable ResolveVariable(string prefix, string name)
        {
            var ns = LookupNamespace(prefix);
            // Stack enumeration runs from the most recent push, so an inner variable shadows an
            // outer one of the same name; an empty prefix matches the name in any namespace.
            return _Variables
                .Where(v => v.Name == name && (v.NamespaceName == ns || string.IsNullOrEmpty(prefix)))
                .Select(v => v.Implementation)
                .FirstOrDefault();
        }

        private readonly Stack<XsltVariableDeclaration> _Variables = new Stack<XsltVariableDeclaration>();

        public void PushVariable( XName name, Func<MappingContext, object> evalFunc, XPathResultType type = XPathResultType.Any )
        {
            PushVariable(name.NamespaceName, name.LocalName, evalFunc, type);
        }

    	public void PushVariable(string ns, string name, Func<MappingContext, object> evalFunc, XPathResultType type = XPathResultType.Any)
        {
            // Records the current ScopeLevel so the matching PopScope can remove this variable.
            _Variables.Push( new XsltVariableDeclaration( ns, name, new XsltMappingContextVariable( evalFunc, type ), ScopeLevel ) );
        }

        private IMappingFunction ResolveMappingFunction( string namespaceName, string name, XPathResultType[] argTypes )
        {
            return MappingFunctionFactory.ResolveFunction(namespaceName, name, argTypes);
        }

        public IMappingFunctionFactory MappingFunctionFactory { get; }

		public MappingContext SetDiagnosticHandler(Action<IDiagnostic> addDiagnostic)
        {
            DiagnosticHandler = addDiagnostic;
            return this;
        }

		/// <summary>
		/// Exceptions thrown by the handler are swallowed, and nothing happens when no handler has
		/// been set.
		/// </summary>
		public void OnDiagnostic(IDiagnostic diagnostic)
        {
            try
            {
                DiagnosticHandler?.Invoke(diagnostic);
            }
            catch
            {
                ;
            }
        }

        private Action<IDiagnostic> DiagnosticHandler { get; set; }

        private static IMappingFunctionFactory InitializeFunctionDeclarations( IMappingFunctionFactory factory )
        {
            var result = factory ?? MappingCore.NewDefaultMappingFunctionFactory();

            result.RegisterFunction("now", NowFuncImpl, XPathResultType.String);
            result.RegisterFunction("newGuid", NewGuidFuncImpl, XPathResultType.String);
            // matches is registered twice, once with two arguments and once with a third flags
            // argument; both use RegexMatchImpl, which branches on the argument count.
            result.RegisterFunction("matches", RegexMatchImpl, XPathResultType.Boolean, XPathResultType.String, XPathResultType.String);
            result.RegisterFunction("matches", RegexMatchImpl, XPathResultType.Boolean, XPathResultType.String, XPathResultType.String, XPathResultType.String);
            result.RegisterFunction("regex-replace", RegexReplaceImpl, XPathResultType.String, XPathResultType.String, XPathResultType.String, XPathResultType.String);

            return result;
        }

        private static string NowFuncImpl()
        {
            // XmlConvert in Unspecified mode writes the time without any time zone suffix.
            return ConvertToString(SystemDateTime.Now());
        }

        private static string NewGuidFuncImpl()
        {
            // The "N" format gives 32 hex digits with no hyphens or braces.
            return ConvertToString(SystemGuid.NewGuid());
        }

        private static object RegexReplaceImpl(MappingContext context, object[] args)
        {
            if (args == null)
                throw new ArgumentNullException(nameof(args));

            // The argument is always value, pattern and replacement, in that order; any other
            // count throws.
            if (args.Length != 3)
                throw new ArgumentException(nameof(args));

            var value = GetStringValue(args[0]);
            var pattern = GetStringValue(args[1]);
            var replacement = GetStringValue(args[2]);

            // The replacement uses .NET substitution syntax such as $1, and an invalid pattern
            // makes Regex throw.
            return Regex.Replace(value, pattern, replacement);
        }

        private static object RegexMatchImpl(MappingContext context, object[] args)
        {
            if (args == null)
                throw new ArgumentNullException(nameof(args));

            // Accepts two or three arguments, the optional third being a string of option letters.
            if (args.Length < 2 || args.Length > 3)
                throw new ArgumentException(nameof(args));

            var value = GetStringValue(args[0]);
            var pattern = GetStringValue(args[1]);
            var flags = args.Length > 2 ? ParseRegexOptions(GetStringValue(args[2])) : RegexOptions.None;
            return Regex.IsMatch(value, pattern, flags);
        }

        /// <summary>
        /// Maps each letter independently and ignores unknown ones; "ix" gives IgnoreCase |
        /// IgnorePatternWhitespace, and "q" or an empty string gives None.
        /// </summary>
        private static RegexOptions ParseRegexOptions(string flags)
        {
            var result = RegexOptions.None;

            if (!string.IsNullOrEmpty(flags))
            {
                foreach (var flag in flags)
                {
                    switch (flag)
                    {
                        case 'i':
                            result |= RegexOptions.IgnoreCase;
                            break;
                        case 'm':
                            result |= RegexOptions.Multiline;
                            break;
                        case 's':
                            result |= RegexOptions.Singleline;
                            break;
                        case 'x':
                            result |= RegexOptions.IgnorePatternWhitespace;
                            break;
                        default:
                            break;
                    }
                }
            }

            return result;
        }

        private static string GetStringValue(object arg)
        {
            // Dates and GUIDs are written in the same formats now() and newGuid() produce, so
            // their outputs can be matched against; null becomes an empty string.
            switch (arg)
            {
                case DateTime dt:
                    return ConvertToString(dt);
                case Guid g:
                    return ConvertToString(g);
                case string s:
                    return s;
                case XPathNodeIterator nodes:
                    return ConvertToString(nodes);
                default:
                    return arg?.ToString() ?? string.Empty;
            }
        }

        private static string ConvertToString(DateTime dt)
        {
            return XmlConvert.ToString(dt, XmlDateTimeSerializationMode.Unspecified);
        }

        private static string ConvertToString(Guid guid)
        {
            return guid.ToString("N");
        }

        private static string ConvertToString(XPathNodeIterator nodes)
        {
            var xbuilder = new System.Text.StringBuilder();
            // Concatenates the string values of every node with no separator, so nodes "a" and "b"
            // give "ab"; enumerating advances the iterator, leaving it consumed.
            foreach (XPathNavigator nav in nodes)
            {
                xbuilder.Append(nav.Value);
            }
            return xbuilder.ToString();
        }
    }
}

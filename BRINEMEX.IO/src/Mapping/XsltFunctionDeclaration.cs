/*
 * XsltFunctionDeclaration is an immutable value pairing an XSLT context function with a name and
 * an optional namespace, exposed as an IMappingFunction. Its debugger display renders a signature
 * from the function's argument types and minimum argument count.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Xml.Xsl;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.IO.Tools;

namespace BRINEMEX.IO.Mapping
{
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    internal struct XsltFunctionDeclaration : IMappingFunction
    {
        public XsltFunctionDeclaration(String ns, String name, IXsltContextFunction function)
        {
            // A null namespace becomes empty, which leaves the display without a prefix.
            NamespaceName = ns ?? String.Empty;
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Implementation = function ?? throw new ArgumentNullException(nameof(function));
        }

        public String Name { get; }
        public String NamespaceName { get; }
        public IXsltContextFunction Implementation { get; }
        // used for debugging
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String _DebuggerDisplay
        {
            get
            {
                var sb = new StringBuilder();
                if (!String.IsNullOrEmpty(NamespaceName)) { sb.Append(NamespaceName + ":"); }
                sb.Append(Name);
                using (Bookmark.Set(() => sb.Append("("), () => sb.Append(")")))
                {
                    // For three ArgTypes with Minargs 1, the arguments at index 1 and 2 get "?",
                    // marking them optional: "A, B?, C?".
                    for (int i = 0; i < Implementation.ArgTypes.Length; i++)
                    {
                        if (i > 0) { sb.Append(", "); }
                        sb.Append($"{Implementation.ArgTypes[i]}");
                        if (i >= Implementation.Minargs) { sb.Append("?"); }
                    }
                }
                return sb.ToString();
            }
        }
    }
}

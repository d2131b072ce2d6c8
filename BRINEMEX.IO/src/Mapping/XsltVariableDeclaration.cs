/*
 * Value type that pairs a variable's namespace and name with its implementation and the scope id
 * it was declared in. The name fields are fixed after construction, while Implementation and
 * scopeId stay writable internal fields.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Xml.Xsl;

namespace BRINEMEX.IO.Mapping
{
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    internal struct XsltVariableDeclaration
    {
        private readonly string ns;
        private readonly string name;

        public XsltVariableDeclaration(string ns, string name, IXsltContextVariable variable, int scopeId)
        {
            // A null namespace is stored as empty; a null name or variable throws.
            this.ns = ns ?? string.Empty;
            this.name = name ?? throw new ArgumentNullException(nameof(name));
            this.Implementation = variable ?? throw new ArgumentNullException(nameof(variable));
            this.scopeId = scopeId;
        }

        internal IXsltContextVariable Implementation;
        internal int scopeId;

        public readonly string NamespaceName { get { return ns; } }
        public readonly string Name { get { return name; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DebuggerDisplay
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("$");
                if (!string.IsNullOrEmpty(NamespaceName))
                {
                    sb.Append(NamespaceName + ":");
                }
                sb.Append(Name);
                return sb.ToString();
            }
        }
    }
}

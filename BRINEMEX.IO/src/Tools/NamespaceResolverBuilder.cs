/*
 * Collects xmlns declarations from LINQ to XML nodes into one XmlNamespaceManager, so that XPath
 * can use the prefixes a document declares. Every Add path ends in Add(XAttribute), which keeps
 * only namespace-declaration attributes and binds their prefix. The element overloads feed in that
 * element's attributes, and the AncestorsAndSelf overloads walk the element chain so that
 * declarations nearer the node are added last. The EnumerateNamespaces overloads read the same
 * declarations without touching the manager. Build returns the manager itself, so additions made
 * after Build still show in the resolver already handed out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace BRINEMEX.IO.Tools
{
    /// <summary>
    /// A prefix and namespace URI pair, where a null Prefix stands for the default namespace.
    /// </summary>
    public struct NamespaceDeclaration
    {
        public String Prefix;

        public String Uri;

        public NamespaceDeclaration(String prefix, String uri)
        {
            Prefix = prefix;
            Uri = uri;
        }

        public static NamespaceDeclaration Create(String prefix, String uri)
        {
            return new NamespaceDeclaration(prefix, uri);
        }
    }

    public class NamespaceResolverBuilder
    {
        private readonly XmlNamespaceManager _Built = new XmlNamespaceManager(new NameTable());

        public NamespaceResolverBuilder Add(XObject source)
        {
            // Nodes that are neither an element nor an attribute, such as text, comments or a
            // whole XDocument, add nothing.
            switch (source)
            {
                case XElement e:
                    return Add(e);
                case XAttribute a:
                    return Add(a);
            }
            return this;
        }

        public NamespaceResolverBuilder AddAncestorsAndSelf(XObject source)
        {
            switch (source)
            {
                case XElement e:
                    return AddAncestorsAndSelf(e);
                case XAttribute a:
                    return AddAncestorsAndSelf(a);
            }
            return this;
        }

        private static IEnumerable<NamespaceDeclaration> EnumerateNamespaces(XObject source)
        {
            switch (source)
            {
                case XElement e:
                    return EnumerateNamespaces(e);
                case XAttribute a:
                    return EnumerateNamespaces(new[] { a });
            }
            return Enumerable.Empty<NamespaceDeclaration>();
        }

        public NamespaceResolverBuilder Add(XElement source)
        {
            if (source != null)
            {
                // Only the element's own declarations are read here; declarations inherited from
                // ancestors need AddAncestorsAndSelf.
                AddRange(source.Attributes());
            }
            return this;
        }

        /// <summary>
        /// Walks from the root down to the element; a prefix declared again nearer the element
        /// replaces the outer binding in the manager.
        /// </summary>
        public NamespaceResolverBuilder AddAncestorsAndSelf(XElement source)
        {
            foreach (var current in source?.AncestorsAndSelf().Reverse() ?? Enumerable.Empty<XElement>())
            {
                Add(current);
            }
            return this;
        }

        internal static IEnumerable<NamespaceDeclaration> EnumerateNamespaces(XElement source)
        {
            if (source != null)
            {
                return EnumerateNamespaces(source.Attributes());
            }
            return Enumerable.Empty<NamespaceDeclaration>();
        }

        public NamespaceResolverBuilder Add(XAttribute source)
        {
            // The null prefix of a default declaration becomes String.Empty, which
            // XmlNamespaceManager treats as the default namespace.
            var id = GetNamespaceDeclaration(source); if (id != null) { _Built.AddNamespace(id.Value.Prefix ?? String.Empty, id.Value.Uri); }
            return this;
        }

        public NamespaceResolverBuilder AddAncestorsAndSelf(XAttribute source)
        {
            if (source != null)
            {
                // The parent chain is added after the attribute, so the parent element's own
                // declarations, this one included, give the final binding for each prefix.
                Add(source);
                AddAncestorsAndSelf(source.Parent);
            }
            return this;
        }

        private static NamespaceDeclaration? GetNamespaceDeclaration(XAttribute source)
        {
            if (source?.IsNamespaceDeclaration == true)
            {
                // For xmlns="u" the attribute name has no namespace, which gives a null prefix.
                // For xmlns:p="u" the name lies in the xmlns namespace with local name p, which
                // gives prefix p.
                return (String.IsNullOrEmpty(source.Name.NamespaceName))
                    ? new NamespaceDeclaration?(NamespaceDeclaration.Create(null, source.Value))
                    : new NamespaceDeclaration?(NamespaceDeclaration.Create(source.Name.LocalName, source.Value));
            }
            return null;
        }

        public NamespaceResolverBuilder AddRange(IEnumerable<XAttribute> source)
        {
            if (source != null)
            {
                foreach (var a in source)
                {
                    Add(a);
                }
            }
            return this;
        }

        private static IEnumerable<NamespaceDeclaration> EnumerateNamespaces(IEnumerable<XAttribute> source)
        {
            if (source != null)
            {
                 return from a in source
                        let ns = GetNamespaceDeclaration(a)
                        where ns.HasValue
                         select ns.Value;
            }
            return Enumerable.Empty<NamespaceDeclaration>();
        }

        public IXmlNamespaceResolver Build()
        {
            return _Built;
        }
    }
}

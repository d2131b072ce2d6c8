/*
 * Sorts the nodes produced by its child mappings. Compile reads an optional XPath key (default
 * text()), an order and a data type, compiles each child element, and stores the result as an
 * annotation on that child. Apply evaluates every annotated child: projections can add many
 * fragments and transformations add at most one. It builds an XPath union of the fragments'
 * element names, places all fragments under a temporary parent, and reads them back in the order
 * given by the key.
 */
namespace BRINEMEX.IO.Mapping.DSL
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.XPath;

    /// <summary>
    /// Sorts the nodes produced by its children by an XPath key, given an order and a data type.
    /// </summary>
    public class SortElem : IMappingProjection
    {
        public static SortElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            var element = source.GetNamedElement(MappingName.sort);
            var by = element.GetOptAttribute(MappingName.by);

            // A missing order or data-type attribute falls back to its default before parsing, so
            // Parse always receives a string.
            var order = element.GetOptAttribute(MappingName.order) ?? OrderOption.Default;
            var data_type = element.GetOptAttribute(MappingName.data_type) ?? DataTypeOption.Default;

            var node = new SortElem()
            {
                By = by,
                ByExpression = MapHelper.XPathCompile(source, by ?? "text()", context, XPathResultType.Any),
                Order = OrderOption.Parse(order),
                DataType = DataTypeOption.Parse(data_type),
            };

            foreach (var x in element.Nodes())
            {
                var e = x as XElement;
                if (e != null)
                {
                    // Only elements are compiled and annotated. Text and comment children are kept
                    // unannotated, so Mappings later skips them.
                    var compiled = compiler.CompileInternal(e, context);
                    e.AddAnnotation(compiled);
                }
                node.TemplatedNodes.Add(x);
            }

            // A sort with no child nodes at all is rejected at compile time.
            if (!node.TemplatedNodes.Any())
            {
                // Text or comment children alone pass this check, even though Mappings then yields
                // nothing and Apply returns an empty list.
                throw new MappingException(source, $"'{MappingName.sort}' element must have at least one child node");
            }

            return node;
        }

        public List<XNode> TemplatedNodes { get; set; } = new List<XNode>();

        public string By { get; set; }

        public XPathExpression ByExpression { get; protected set; }

        public XmlSortOrder Order { get; set; }

        /// <summary>
        /// The case order and the language are fixed values and are passed unchanged to AddSort.
        /// </summary>
        public XmlCaseOrder CaseOrder { get { return XmlCaseOrder.None; } }

        public string Language { get { return string.Empty; } }

        public XmlDataType DataType { get; set; }

        /// <summary>
        /// Returns the IMapping annotation of each templated node that has one, in document order.
        /// </summary>
        public IEnumerable<IMapping> Mappings
        {
            get
            {
                return TemplatedNodes
                    .Select(x => x.Annotation<IMapping>())
                    .Where(x => x != null);
            }
        }

        public XElement Serialize()
        {
            // Order and data type are always written, even at their defaults; by is written only
            // when it was given.
            var element = new XElement(MappingName.sort,
                this.By != null ? new XAttribute(MappingName.by, this.By) : null,
                new XAttribute(MappingName.order, OrderOption.Serialize(this.Order)),
                new XAttribute(MappingName.data_type, DataTypeOption.Serialize(this.DataType))
                );
            element.Add(this.TemplatedNodes);
            return element;
        }

        public IEnumerable<XObject> Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            var out_nodes = new List<XObject>();
            var fragments = new List<XObject>();
            // Collects the distinct element names so one union XPath can select every fragment
            // again once they share a parent.
            var fragment_selects = new HashSet<string>();

            // A mapping that is neither a projection nor a transformation adds no fragments.
            foreach (var t in Mappings)
            {
                var projection_x = t as IMappingProjection;
                if (projection_x != null)
                {
                    foreach (var fragment in projection_x.Apply(source, mapper, context))
                    {
                        fragments.Add(fragment);
                        if (fragment is XElement)
                        {
                            fragment_selects.Add(NameSelect((fragment as XElement).Name));
                        }
                    }
                }
                else
                {
                    // Implies: projection_x == null
                    var transformation_x = t as IMappingTransformation;
                    if (transformation_x != null)
                    {
                        var fragment = transformation_x.Apply(source, mapper, context);
                        // A transformation may return null, for example an empty pre-format, and
                        // that result is not added.
                        if (fragment != null) fragments.Add(fragment);
                        if (fragment is XElement)
                        {
                            fragment_selects.Add(NameSelect((fragment as XElement).Name));
                        }
                    }
                }
            }

            // With no fragments, no XPath is compiled and the empty list is returned.
            if (fragments.Any())
            {
                // For fragments named "a" and "b" the expression is "a|b". Namespaced names are
                // matched by local name and namespace URI predicates.
                var sorted = XPathExpression.Compile(
                        string.Join("|", fragment_selects.ToArray()),
                        context);
                sorted.SetContext(context);
                // The key is added again from its expression text rather than reusing
                // ByExpression, so it is evaluated against each node that the union selects.
                sorted.AddSort(
                    this.ByExpression.Expression,
                    this.Order,
                    this.CaseOrder,
                    this.Language,
                    this.DataType
                );

                // Wraps all fragments under a temporary parent so the sort runs over a single node
                // set.
                var nextNodes = new XElement("x", fragments).CreateNavigator().Select(sorted);
                while (nextNodes.MoveNext())
                {
                    // The selected nodes are the children of the temporary wrapper, so the
                    // returned elements have that wrapper as their parent.
                    var el = nextNodes.Current.UnderlyingObject as XElement ?? XElement.Parse(nextNodes.Current.Value);
                    out_nodes.Add(el);
                }

                // Non-element fragments, such as text, are not matched by the name union; any
                // count mismatch throws instead of silently losing nodes.
                if (out_nodes.Count != fragments.Count)
                {
                    throw new System.InvalidOperationException("Mapping.Sort()");
                }
            }

            return out_nodes;
        }

        /// <summary>
        /// For example, {urn:x}item gives "*[local-name()='item' and namespace-uri()='urn:x']",
        /// which matches without needing a namespace prefix. A name with no namespace is returned
        /// as its bare local name.
        /// </summary>
        private static string NameSelect(XName name)
        {
            if (name.Namespace == XNamespace.None)
            {
                return name.LocalName;
            }
            return $"*[local-name()='{name.LocalName}' and namespace-uri()='{name.NamespaceName}']";
        }
    }
}

/*
 * Compiles a join element into its child nodes, with each child element carrying its compiled
 * mapping as an annotation, and at mapping time zips the results of those mappings into rows.
 * Compile pushes a placeholder node-set variable under the join's ID so that later XPath referring
 * to it compiles. Apply builds the rows and pushes the same variable name again, this time
 * yielding the rows.
 */
namespace BRINEMEX.IO.Mapping.DSL
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using BRINEMEX.IO.Extensions;
    using BRINEMEX.IO.Tools;

    public class JoinElem : IMappingAction
    {
        public static JoinElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            var element = source.GetNamedElement(MappingName.join);
            var id = element.GetMandatoryAttribute(MappingName.id);
            var node = new JoinElem()
            {
                ID = id,
                VariableName = MappingName.nstemp.GetName(id),
            };
            // Every child node is kept, text and comments included, but only element children get
            // a compiled annotation, which Mappings reads back later.
            foreach (var x in element.Nodes())
            {
                var e = x as XElement;
                if (e != null)
                {
                    var compiled = compiler.CompileInternal(e, context);
                    e.AddAnnotation(compiled);
                }
                node.TemplatedNodes.Add(x);
            }
            context.PushVariable(
                node.VariableName,
                ctx => null, // Ignore this value at this point (pre-mapping); use it during insert-time executions instead
                XPathResultType.NodeSet);
            return node;
        }

        public List<XNode> TemplatedNodes { get; set; } = new List<XNode>();

        public string ID { get; set; }

        public static XName JoinedRootName = MappingName.nstemp.GetName("JOINED");

        public XName VariableName { get; set; }

        /// <summary>
        /// Yields, in template order, only the nodes whose annotation is an IMapping, so text and
        /// comment nodes drop out here.
        /// </summary>
        protected IEnumerable<IMapping> Mappings
        {
            get
            {
                return TemplatedNodes
                    .Select(x => x.Annotation<IMapping>())
                    .Where(x => x != null);
            }
        }

        public void Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            // There is one queue per child mapping that produced at least one element; a mapping
            // that produces nothing adds no queue and leaves no gap in the rows.
            var fragments = new List<Queue<XElement>>();

            foreach (var t in Mappings)
            {
                var projection = t as IMappingProjection;
                if (projection != null)
                {
                    var items = projection.Apply(source, mapper, context)?.OfType<XElement>();
                    if (items != null && items.Any())
                    {
                        fragments.Add(new Queue<XElement>(items));
                    }
                    continue;
                }

                // Implies: (t as IMappingProjection) == null
                var first = (t as IMappingTransformation)?.Apply(source, mapper, context) as XElement;
                if (first != null)
                {
                    fragments.Add(new Queue<XElement>(new[] { first }));
                }
            }

            var it = new XFragmentIterator();
            // Each round takes the head of every remaining queue into one JOINED element and then
            // drops the emptied queues. For example, queues A1,A2,A3 and B1 and C give
            // JOINED(A1,B1,C), JOINED(A2), JOINED(A3).
            while (fragments.Any())
            {
                var joined = new XElement(JoinedRootName, fragments.Select(s => s.Dequeue()).ToArray());
                it.Add(joined);
                fragments.RemoveAll(q => !q.Any());
            }

            // Each read of the variable gets a clone, so readers do not share the iterator's
            // position.
            context.PushVariable(MappingName.nstemp.GetName(this.ID),
                ctx => it.Clone(),
                XPathResultType.NodeSet);
        }
    }
}

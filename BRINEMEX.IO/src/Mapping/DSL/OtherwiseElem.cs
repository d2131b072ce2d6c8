/*
 * Compiles an otherwise element's children, annotating each child element with its compiled
 * mapping, and at mapping time produces the output of all children in order. Serialize rebuilds
 * the element from the same stored nodes.
 */
namespace BRINEMEX.IO.Mapping.DSL
{
    using System.Collections.Generic;
    using System.Xml.Linq;

    public class OtherwiseElem : IMappingProjection
    {
        public static OtherwiseElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            var element = source.GetNamedElement(MappingName.otherwise);

            var node = new OtherwiseElem();
            // Text and comment nodes are kept alongside elements so that Apply can copy them into
            // the output.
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
            return node;
        }

        public List<XNode> TemplatedNodes { get; set; } = new List<XNode>();

        public XElement Serialize()
        {
            return new XElement(MappingName.otherwise, this.TemplatedNodes);
        }

        public IEnumerable<XObject> Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            var out_nodes = new List<XObject>();
            foreach (var x in this.TemplatedNodes) // Transformation
            {
                // A projection child may add many objects, while any other element goes through
                // the mapper with its CompiledMapping annotation and adds one result. Node kinds
                // other than element, comment and text are left out.
                switch (x)
                {
                    case XElement xtra:
                        var projection_x = xtra.Annotation<IMappingProjection>();
                        if (projection_x != null)
                        {
                            out_nodes.AddRange(projection_x.Apply(source, mapper, context));
                        }
                        else
                        {
                            var compiled_node = xtra.Annotation<CompiledMapping>();
                            out_nodes.Add(mapper.TransformInternal(source, compiled_node, context));
                        }
                        break;
                    case XComment xmt:
                        // Comments and text are copied rather than reused, so the template's own
                        // nodes are never placed in the output.
                        out_nodes.Add(new XComment(xmt));
                        break;
                    case XText xtt:
                        out_nodes.Add(new XText(xtt));
                        break;
                }
            }
            return out_nodes;
        }
    }
}

/*
 * Base for elements whose content is a compiled list of child nodes. AppendCompiledNodes compiles
 * each child element, attaches the result as an annotation and keeps every child node in order.
 * ApplyInternal walks the same list and turns each node into output.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BRINEMEX.IO.Mapping.DSL
{
    public abstract class ContainerElem
    {
        public List<XNode> TemplatedNodes { get; set; } = new List<XNode>();
        protected IEnumerable<XElement> TemplatedElements { get { return this.TemplatedNodes.OfType<XElement>(); } }

        protected virtual void AppendCompiledNodes(XElement source, IMappingCompiler compiler, MappingContext context)
        {
            foreach (var xnode in source.Nodes())
            {
                if (xnode is XElement element)
                {
                    CompiledMapping compiledMapping = compiler.CompileInternal(element, context);
                    element.AddAnnotation(compiledMapping);
                }
                // Text and comment nodes are kept too, so mixed content is reproduced in place.
                this.TemplatedNodes.Add(xnode);
            }
        }

        protected virtual IEnumerable<XObject> ApplyInternal(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            List<XObject> result = new List<XObject>();
            foreach (var xnode in this.TemplatedNodes)
            {
                if (xnode is XElement elem)
                {
                    // A child carrying a projection contributes all of its outputs, possibly none.
                    // Any other element goes through the interpreter and contributes one entry,
                    // which may be null.
                    IMappingProjection projection = elem.Annotation<IMappingProjection>();
                    if (projection != null)
                    {
                        result.AddRange(projection.Apply(source, mapper, context));
                        continue;
                    }

                    CompiledMapping compiledMapping = elem.Annotation<CompiledMapping>();
                    result.Add(mapper.TransformInternal(source, compiledMapping, context));
                    continue;
                }

                if (xnode is XComment comment)
                {
                    // Comments and text are copied rather than reused, so output nodes stay
                    // separate from the template's own nodes.
                    result.Add(new XComment(comment));
                    continue;
                }

                if (xnode is XText text)
                {
                    // CDATA sections also match here and come out as plain text nodes. Processing
                    // instructions match no branch and are dropped.
                    result.Add(new XText(text));
                    continue;
                }
            }

            return result;
        }
    }
}

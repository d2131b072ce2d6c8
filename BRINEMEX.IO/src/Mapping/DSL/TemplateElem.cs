/*
 * Implements a template step that selects elements by an XPath match and, for each match, emits
 * copies of text and comments plus the outputs of nested mappings. Compile reads the template
 * element, compiles the match and each child element, and stores all children in document order.
 * Apply later walks those stored nodes once per match, using the annotations that Compile attached
 * to decide how each child element is expanded.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;
using BRINEMEX.Infrastructure.Interfaces.Misc;

namespace BRINEMEX.IO.Mapping.DSL
{
    public class TemplateElem : IMappingProjection, ICloneable_<TemplateElem>
    {
        public string Name { get; set; }
        public string Match { get; set; }
        XPathExpression MatchExpression { get; set; }
        public List<XNode> TemplatedNodes { get; set; } = new List<XNode>();

        public TemplateElem() { }

        /// <summary>
        /// The clone gets its own copy of the compiled match but refers to the same TemplatedNodes
        /// list as the original.
        /// </summary>
        protected TemplateElem(TemplateElem other)
        {
            Name = other.Name;
            Match = other.Match;
            MatchExpression = other.MatchExpression.Clone();
            TemplatedNodes = other.TemplatedNodes;
        }

        public static TemplateElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            var element = MapHelper.GetNamedElement(source, MappingName.template);
            // The name attribute is optional, while match is mandatory.
            var name = MapHelper.GetOptAttribute(element, MappingName.name);
            var match = MapHelper.GetMandatoryAttribute(element, MappingName.match);
            var instance = new TemplateElem()
            {
                Name = name,
                Match = match,
                MatchExpression = MapHelper.XPathCompile(source, match, context),
            };
            foreach (var node in element.Nodes())
            {
                var candidate = node as XElement;
                if (candidate != null)
                {
                    var compiled = compiler.CompileInternal(candidate, context);
                    // A child that compiles to a projection, such as a nested template, is
                    // annotated as one so Apply can expand it into many results; any other child
                    // keeps its compiled mapping.
                    var projection = MapHelper.GetMapping<IMappingProjection>(compiled.Mapping);
                    if (projection != null)
                        node.AddAnnotation(projection);
                    else
                        node.AddAnnotation(compiled);
                }
                // Every node, including text and comments, is kept so the output follows the
                // template's content order.
                instance.TemplatedNodes.Add(node);
            }
            return instance;
        }

        public XElement Serialize() 
        {
            var element = new XElement(MappingName.template);
            if (Name != null)
            {
                // Name is written only when set, mirroring its optional attribute in Compile.
                element.Add(new XAttribute(MappingName.name, Name));
            }
            element.Add(new XAttribute(MappingName.match, Match));
            // Add copies nodes that already belong to another element, so the stored template
            // nodes stay where they are.
            element.Add(TemplatedNodes);

            return element;
        }

        public TemplateElem Clone() 
        {
            return new TemplateElem(this);
        }

        public IEnumerable<XObject> Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            var results = new List<XObject>();
            // Selection is relative to the source element and uses the context to resolve prefixes
            // in the expression.
            var matches = source.XPathSelectElements(MatchExpression.Expression, context);
            foreach (var match in matches)
            {
                // The scope is disposed at the end of each match, before the next match starts.
                using (MapHelper.SaveScope(context))
                {
                    foreach (var node in TemplatedNodes)
                    {
                        switch (node)
                        {
                            case XElement element:
                                var projection = element.Annotation<IMappingProjection>();
                                if (projection != null)
                                {
                                    results.AddRange(projection.Apply(match, mapper, context));
                                    // continue moves on to the next templated node and skips the
                                    // single-result path below.
                                    continue;
                                }
                                var compiled = element.Annotation<CompiledMapping>();
                                results.Add(mapper.TransformInternal(match, compiled, context));
                                break;
                            case XComment comment:
                                // Copies are emitted so results never reuse the template's own
                                // nodes.
                                results.Add(new XComment(comment));
                                break;
                            case XText text:
                                results.Add(new XText(text));
                                // Other node kinds, such as processing instructions, produce no
                                // output.
                                break;                            
                        }
                    }
                }
            }
            // Example: three matching elements and a template of one element plus one text node
            // give six results, while no match gives an empty list.
            return results;
        }
    }
}

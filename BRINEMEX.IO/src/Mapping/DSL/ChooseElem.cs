/*
 * Implements choose, a list of when branches with an optional otherwise, evaluated against one
 * source element. Compile compiles each child element, annotates it with the result and keeps all
 * child nodes in order. The branch getters then read WhenElem and OtherwiseElem annotations from
 * those children, and Apply runs the first branch whose test passes, or the otherwise branch when
 * none does.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

using BRINEMEX.IO.Mapping.DSL;

namespace BRINEMEX.IO.Mapping.DSL
{
    public class ChooseElem : IMappingProjection, IMapping<IEnumerable<XObject>>
    {
        public List<XNode> TemplatedNodes { get; set; } = new List<XNode>();

        protected IEnumerable<XElement> TemplatedElements { get { return this.TemplatedNodes.OfType<XElement>(); } }

        /// <summary>
        /// Branches are read in document order each time the property is used; children without a
        /// WhenElem annotation are skipped.
        /// </summary>
        protected IEnumerable<WhenElem> WhenElements { get { return this.TemplatedElements.Select(x => x.Annotation<WhenElem>()).Where(x => x != null); } }
        /// <summary>
        /// Only the first OtherwiseElem annotation counts; any later one is ignored.
        /// </summary>
        protected OtherwiseElem OtherwiseElement { get { return this.TemplatedElements.Select(x => x.Annotation<OtherwiseElem>()).Where(x => x != null).FirstOrDefault(); } }

        public static ChooseElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            XElement node = MapHelper.GetNamedElement(source, MappingName.choose);

            ChooseElem choose = new ChooseElem()
            {
                TemplatedNodes = new List<XNode>()
            };
            foreach (var xnode in node.Nodes())
            {
                if (xnode is XElement element)
                {
                    CompiledMapping compiledMapping = compiler.CompileInternal(element, context);
                    element.AddAnnotation(compiledMapping);
                }
                choose.TemplatedNodes.Add(xnode);
            }

            // A choose with only an otherwise branch, or with no branches, is rejected at compile
            // time.
            if (!choose.WhenElements.Any())
            {
                throw new MappingException(source, string.Format("'{0}' element must have at least one '{1}' child element", MappingName.choose, MappingName.@when));
            }

            return choose;
        }

        public XElement Serialize()
        {
            return new XElement(MappingName.choose, this.TemplatedNodes);
        }

        public IEnumerable<XObject> Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            List<XObject> result = new List<XObject>();

            // Tests run in order and stop at the first pass, so later tests are not evaluated; a
            // false test moves on to the next branch.
            var whentest = this.WhenElements.FirstOrDefault(w => w?.RunTest(source, context) ?? false);
            if (whentest != null)
            {
                result.AddRange(whentest.Apply(source, mapper, context));
            }
            else
            {
                // With no passing test and no otherwise branch, an empty list is returned.
                var otherwise = this.OtherwiseElement;
                if (otherwise != null)
                {
                    result.AddRange(otherwise.Apply(source, mapper, context));
                }
            }

            return result;
        }
    }
}

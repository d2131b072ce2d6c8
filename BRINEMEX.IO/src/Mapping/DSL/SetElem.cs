/*
 * Compiles a set element's select attribute once as a node-set XPath expression, and at mapping
 * time evaluates it against the source element and returns every selected node.
 */
namespace BRINEMEX.IO.Mapping.DSL
{
    using System.Collections.Generic;
    using System.Xml.Linq;
    using System.Xml.XPath;

    public class SetElem : IMappingProjection
    {
        public static SetElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            var element = source.GetNamedElement(MappingName.set);
            var select = element.GetMandatoryAttribute(MappingName.select);
            var node = new SetElem()
            {
                Select = select,
                SelectExpression = MapHelper.XPathCompile(source, select, context, XPathResultType.NodeSet)
            };
            return node;
        }

        public string Select { get; set; }

        public XPathExpression SelectExpression { get; set; }

        public IEnumerable<XObject> Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            // Results are collected into a list, so the navigator is read to the end before Apply
            // returns.
            var results = new List<XObject>();

            // The compiled expression is shared and SetContext changes the expression it is called
            // on, so each call works on a clone and the context set by one call cannot leak into
            // another.
            var SelectExpression = this.SelectExpression.Clone();
            SelectExpression.SetContext(context);

            var nextNodes = source.CreateNavigator().Select(SelectExpression);
            while (nextNodes.MoveNext())
            {
                // A result that is not an element, such as text or an attribute, is returned as
                // its underlying node, or as a text node holding its string value.
                var el = nextNodes.Current.UnderlyingObject as XObject ?? new XText(nextNodes.Current.Value);
                results.Add(el);
            }

            return results;
        }
    }
}

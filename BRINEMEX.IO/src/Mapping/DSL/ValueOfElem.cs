using System.Xml.Linq;
using System.Xml.XPath;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces.Misc;

namespace BRINEMEX.IO.Mapping.DSL 
{
    /// <summary>
    /// Outputs the text of an XPath result: the first selected node's value, or a scalar
    /// converted to a string.
    /// </summary>
    public class ValueOfElem : IMappingTransformation
    {
        public string Node { get; set; }

        protected XPathExpression NodeExpression { get; set; }

        public XElement Serialize()
        {
            return new XElement(MappingName.value_of, Node);
        }

        public XObject Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {            
            string value = null;
            // For a node set, only the first selected node is used, whether an element, an
            // attribute or a text node.
            if (NodeExpression.ReturnType == XPathResultType.NodeSet)
            {
                value = WhenElem.FirstNodeValue(source.XPathEvaluate(NodeExpression.Expression, context));
            }
            else
            {
                var eval = source.XPathEvaluate(NodeExpression.Expression, context);
                if (eval != null)
                    value = Conversion.ConvertToString(eval);
            }
            // A null value gives no output at all, rather than an empty text node.
            if (value == null)
                return null;
            return new XText(value);
        }

        public static ValueOfElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            var node = MapHelper.GetNamedElement(source, MappingName.value_of).Value;
            return new ValueOfElem()
            {
                Node = node,
                NodeExpression = MapHelper.XPathCompile(source, node, context),
            };
        }
    }
}

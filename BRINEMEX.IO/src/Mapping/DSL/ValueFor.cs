/*
 * Base for value-copy mappings: it finds the first element with the source name at or below the
 * input and emits a new element, under the destination name, that holds that element's text.
 * Compile picks the element or attribute form from the node kind.
 */
using System.Linq;
using System.Xml.Linq;

namespace BRINEMEX.IO.Mapping.DSL
{
    public abstract class ValueFor : IMappingTransformation
    {
        public string DestinationName { get; set; }
        public XName Source { get; set; }

        public virtual XObject Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            XElement instance = null;
            // DescendantsAndSelf checks the input itself first, then its descendants in document
            // order.
            var target = source.DescendantsAndSelf(Source).FirstOrDefault();
            if (target != null)
                instance = new XElement(DestinationName, target.Value);
            // No match yields null rather than an empty element.
            return instance;
        }

        public static ValueFor Compile(XObject source)
        {
            switch (source)
            {
                case XElement element: 
                    return ValueForElem.Compile(element);
                case XAttribute attribute: 
                    return ValueForAtt.Compile(attribute);
                default: 
                    // Nodes other than elements and attributes are rejected, with the node type as
                    // the message.
                    throw new System.NotImplementedException($"{source.NodeType}");
            }
        }
    }
}

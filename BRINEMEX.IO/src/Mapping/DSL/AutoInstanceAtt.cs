/*
 * Compiles the auto-instance attribute, whose value names the output attribute. At run time it
 * emits that attribute with the interpreter's next available instance value.
 */
using System.Xml.Linq;

namespace BRINEMEX.IO.Mapping.DSL
{
    public class AutoInstanceAtt : IMappingTransformation, IMapping<XObject>
    {
        public string Name { get; protected set; }

        public static AutoInstanceAtt Compile(XObject source)
        {
            XAttribute att = MapHelper.GetNamedAttribute(source, MappingName.auto_instance);
            return new AutoInstanceAtt()
            {
                Name = att.Value,
            };
        }

        public XObject Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            // The value is read from mapper.NextAvailableInstance on each call, once for every
            // source element the mapping is applied to.
            return new XAttribute(this.Name, mapper.NextAvailableInstance);
        }
    }
}

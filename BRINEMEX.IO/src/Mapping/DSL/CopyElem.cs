/*
 * Compiles the copy element, which only checks the element name, and at run time returns a deep
 * copy of the source element with its attributes and descendants.
 */
using System.Xml.Linq;

namespace BRINEMEX.IO.Mapping.DSL
{
    public class CopyElem : IMappingTransformation, IMapping<XObject>
    {
        public static CopyElem Compile(XObject source)
        {
            XElement node = MapHelper.GetNamedElement(source, MappingName.copy);
            return new CopyElem() { };
        }

        public XObject Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            return new XElement(source);
        }
    }
}

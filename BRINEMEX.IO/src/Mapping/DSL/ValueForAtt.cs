/*
 * Attribute form of value copying: the attribute's value names the output element, and the element
 * that carries the attribute names the source.
 */
using System.Xml.Linq;

namespace BRINEMEX.IO.Mapping.DSL
{
    public class ValueForAtt : ValueFor
    {
        public override XObject Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            // Keeps the base behaviour, so a missing source gives null.
            return base.Apply(source, mapper, context);
        }

        public static new ValueForAtt Compile(XAttribute source)
        {
            var xa = MapHelper.GetNamedAttribute(source, MappingName.value_for);
            return new ValueForAtt()
            {
                DestinationName = xa.Value,
                Source = xa.Parent.Name,
            };
        }
    }
}

/*
 * Element form of value copying, which, unlike the attribute form, always emits an element and
 * falls back to an optional default.
 */
using System.Linq;
using System.Xml.Linq;

namespace BRINEMEX.IO.Mapping.DSL
{
    public class ValueForElem : ValueFor
    {
        public string Default { get; set; }

        public override XObject Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            var target = source.DescendantsAndSelf(Source).FirstOrDefault();
            // Example: an empty or missing source with Default "0" gives an element containing 0;
            // with no default the element is empty.
            var value = string.IsNullOrEmpty(target?.Value) ? Default : target.Value;
            return new XElement(DestinationName, value ?? string.Empty);
        }

        public static new ValueForElem Compile(XElement source)
        {
            var destination = MapHelper.GetNamedElement(source, MappingName.value_for);
            // Ancestors runs from the nearest parent outward, so the source is the closest
            // enclosing element whose name is not a mapping name.
            var source_element = destination.Ancestors().FirstOrDefault(x => !MappingName.IsName(x.Name));
            var fallback = MapHelper.GetOptAttribute(destination, MappingName.@default);
            return new ValueForElem()
            {
                DestinationName = destination.Value,
                Source = source_element.Name,
                Default = fallback,
            };
        }
    }
}

/*
 * Looks up the text of the current source element in the index action named by the from attribute
 * and returns the match as a text node.
 */
namespace BRINEMEX.IO.Mapping.DSL
{
    using System.Xml.Linq;

    public class PickElem : IMappingScopedTransformation
    {
        public static PickElem Compile(XObject source)
        {
            var element = source.GetNamedElement(MappingName.pick);
            var source_index_id = element.GetMandatoryAttribute(MappingName.from);
            var default_value = element.GetOptAttribute(MappingName.@default);
            return new PickElem()
            {
                SourceIndexID = source_index_id,
                Default = default_value
            };
        }

        public string SourceIndexID { get; set; }

        public string Default { get; set; }

        public XObject Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            var index = mapper.ResolveAction<IndexElem>(this.SourceIndexID);
            var value = source?.Value;
            // If the index is not found or has no entry, the default attribute is used; with
            // neither, Apply returns null. A match is passed through string.Format, so a value
            // that is not a string becomes its ToString text.
            var found = index?.Lookup(value, mapper) ?? this.Default;
            if (found != null)
            {
                return new XText(string.Format("{0}", found));
            }

            return default(XText);
        }
    }
}

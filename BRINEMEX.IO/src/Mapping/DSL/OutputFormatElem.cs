/*
 * Builds an output formatter from optional character-encoding and trim attributes, then keeps its
 * compiled child nodes through the base class. When the mapping runs, Apply stores the instance as
 * the context's global formatter. FormatValue trims text and then encodes it. The static Apply
 * walks an element tree and passes each leaf's text through any IMappingFormatter.
 */
namespace BRINEMEX.IO.Mapping.DSL
{
    using System.Collections.Generic;
    using System.Xml.Linq;
    using BRINEMEX.IO.Extensions;

    public class OutputFormatElem : FormatDefinitionElem, IMappingAction, IMappingFormatter
    {
        public static OutputFormatElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            var element = source.GetNamedElement(MappingName.output_format);

            var character_encoding = element.GetOptAttribute(MappingName.character_encoding);
            var trim = element.GetOptAttribute(MappingName.trim);

            // The trim formatter is kept only when StringFormatter.Create returns a
            // StringTrimFormatter. Any other result becomes null through the as cast, and
            // FormatValue then skips trimming.
            var format = new OutputFormatElem()
            {
                CharacterEncodingFormatter = CharacterEncodingFormatter.Create(element, character_encoding),
                TrimFormatter = StringFormatter.Create(element, MappingName.trim, trim) as StringTrimFormatter,
            };
            format.AppendCompiledNodes(element, compiler, context);
            return format;
        }

        CharacterEncodingFormatter CharacterEncodingFormatter { get; set; }

        StringTrimFormatter TrimFormatter { get; set; }

        public XElement Serialize()
        {
            var element = new XElement(MappingName.output_format);
            // A missing formatter adds nothing, because XElement.Add ignores null content, so an
            // absent attribute stays absent in the serialized element.
            element.Add(this.CharacterEncodingFormatter?.Serialize());
            element.Add(this.TrimFormatter?.Serialize());
            element.Add(this.TemplatedNodes);
            return element;
        }

        public void Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            // Registers this instance as the formatter for the whole context; a later output
            // format replaces it.
            context.SetGlobalFormatter(this);
        }

        public string FormatValue(string value)
        {
            var formatted = value;
            // Null and empty values are returned unchanged, as both formatters are skipped.
            if (!string.IsNullOrEmpty(value))
            {
                // Trimming runs first, so the encoder only sees text that is already trimmed. If
                // either formatter returns null, the ?? keeps the value from the step before.
                formatted = this.TrimFormatter?.FormatValue(formatted) ?? formatted;
                formatted = this.CharacterEncodingFormatter?.FormatValue(formatted) ?? formatted;
            }
            return formatted;
        }

        /// <summary>
        /// Walks the tree recursively and rewrites only leaf elements, because setting Value on an
        /// element with children would replace them.
        /// </summary>
        public static void Apply(XElement source, IMappingFormatter formatter)
        {
            if (source != null && formatter != null)
            {
                if (source.HasElements)
                {
                    // An element with child elements never has its own text formatted, even if it
                    // also holds mixed text nodes; only descendant leaves are rewritten.
                    _Apply(source.Elements(), formatter);
                }
                else
                {
                    var source_value = source.Value;
                    var test_value = formatter.FormatValue(source_value);
                    // Writes only when formatting changed the text, leaving untouched leaves as
                    // they are.
                    if (source_value != test_value)
                    {
                        source.SetRawValue(test_value);
                    }
                }
            }
        }

        /// <summary>
        /// Calls the public Apply on each sibling, so the two methods recurse together once per
        /// level of the tree.
        /// </summary>
        static void _Apply(IEnumerable<XElement> source, IMappingFormatter formatter)
        {
            if (source != null && formatter != null)
            {
                foreach (var node in source)
                {
                    Apply(node, formatter);
                }
            }
        }
    }
}

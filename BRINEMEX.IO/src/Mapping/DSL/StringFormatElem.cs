/*
 * Defines a named string formatter built from case, trim and truncate attributes plus compiled
 * child nodes. Compile turns each attribute into a formatter through the implicit XAttribute
 * conversions. Apply registers this object with the mapper under its name, and FormatValue applies
 * the formatters to a string.
 */
namespace BRINEMEX.IO.Mapping.DSL
{
    using System.Xml.Linq;

    public class StringFormatElem : FormatDefinitionElem, IMappingAction, IMappingFormatter
    {
        public static StringFormatElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            var element = source.GetNamedElement(MappingName.string_format);
            // A missing attribute is null and converts to a null formatter, so only the attributes
            // actually given take effect.
            var format = new StringFormatElem()
            {
                Name = element.GetMandatoryAttribute(MappingName.name),
                CaseFormatter = element.Attribute(MappingName.@case),
                TrimFormatter = element.Attribute(MappingName.trim),
                TruncateFormatter = element.Attribute(MappingName.truncate),
            };
            format.AppendCompiledNodes(element, compiler, context);
            return format;
        }

        public string Name { get; set; }

        public string Case
        {
            get { return this.CaseFormatter?.Value; }
            set { this.CaseFormatter = StringCaseFormatter.Create(value); }
        }

        public StringFormatter CaseFormatter { get; set; }

        public string Trim
        {
            get { return this.TrimFormatter?.Value; }
            set { this.TrimFormatter = StringTrimFormatter.Create(value); }
        }

        public StringFormatter TrimFormatter { get; set; }

        public int Truncate
        {
            // Without a truncate formatter this reports int.MaxValue, meaning there is no limit.
            get { return this.TruncateFormatter?.TruncateValue ?? int.MaxValue; }
            set { this.TruncateFormatter = StringTruncateFormatter.Create(value); }
        }

        public StringTruncateFormatter TruncateFormatter { get; set; }

        public XElement Serialize()
        {
            var element = new XElement(MappingName.string_format, new XAttribute(MappingName.name, this.Name));
            // Adding null does nothing, so absent options are left out of the serialized element.
            element.Add(this.CaseFormatter?.Serialize());
            element.Add(this.TrimFormatter?.Serialize());
            element.Add(this.TruncateFormatter?.Serialize());
            element.Add(this.TemplatedNodes);
            return element;
        }

        public void Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            mapper.Include(this.Name, this);
        }

        /// <summary>
        /// The order is fixed: trim, then case, then truncate. For example, "  Hello World " with
        /// trim all, case upper and truncate 5 gives "HELLO"; trimming first stops the leading
        /// spaces from using up the limit.
        /// </summary>
        public string FormatValue(string value)
        {
            var formatted = value;
            if (!string.IsNullOrEmpty(value))
            {
                formatted = this.TrimFormatter?.FormatValue(formatted) ?? formatted;
                formatted = this.CaseFormatter?.FormatValue(formatted) ?? formatted;
                formatted = this.TruncateFormatter?.FormatValue(formatted) ?? formatted;
            }
            return formatted;
        }
    }
}

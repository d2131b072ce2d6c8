/*
 * Defines a named boolean format that replaces text convertible to a boolean with the configured
 * true or false string. Compile requires both value attributes to be present but lets one of them
 * be empty, then compiles any child nodes. Apply hands the element to the interpreter's Include
 * under its name.
 */
using System;
using System.Xml.Linq;
using BRINEMEX.Infrastructure;

namespace BRINEMEX.IO.Mapping.DSL
{
    public class BooleanFormatElem : FormatDefinitionElem, IMappingAction, IMappingFormatter
    {
        public string Name { get; set; }
        public string TrueValue { get; set; }
        public string FalseValue { get; set; }

        public static BooleanFormatElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
        {
            XElement node = MapHelper.GetNamedElement(source, MappingName.boolean_format);
            BooleanFormatElem section = new BooleanFormatElem()
            {
                Name = MapHelper.GetMandatoryAttribute(node, MappingName.name),
                TrueValue = MapHelper.GetMandatoryOrEmptyAttribute(node, MappingName.true_value),
                FalseValue = MapHelper.GetMandatoryOrEmptyAttribute(node, MappingName.false_value),
            };

            // Setting both values empty is rejected. One empty value is allowed, for example
            // TrueValue 'Y' with FalseValue ''.
            if (section.TrueValue == string.Empty && section.FalseValue == string.Empty)
            {
                throw new MappingException(source, string.Format("{0} defined with both true and false values set to empty string.", MappingName.boolean_format));
            }

            section.AppendCompiledNodes(node, compiler, context);

            return section;
        }
        
        public XElement Serialize()
        {
            var node = new XElement(MappingName.boolean_format, new XAttribute(MappingName.name, Name), new XAttribute(MappingName.true_value, TrueValue), new XAttribute(MappingName.false_value, FalseValue));

            node.Add(this.TemplatedNodes);

            return node;
        }

        public void Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            mapper.Include(this.Name, this);
        }

        public string FormatValue(string source)
        {
            // Text that does not convert gives null rather than the input text.
            string result = null;

            // only link results if the match is found
            Nullable<bool> match = TryConvertToBoolean(source);
            if (match != null)
            {
                result = match.Value ? this.TrueValue : this.FalseValue;
            }

            return result;
        }

        public static bool? TryConvertToBoolean(string source)
        {
            bool? match = null;
            // Null, empty or whitespace text is not converted at all and gives null.
            if (!string.IsNullOrWhiteSpace(source))
            {
                // do custom mapping on boolean matches
                try
                {
                    // A conversion exception is swallowed and leaves null, so unrecognised text is
                    // handled the same way as blank text.
                    match = Conversion.ConvertToBooleanNull(source);
                }
                catch { /* noop */ }
            }
            return match;
        }
    }
}

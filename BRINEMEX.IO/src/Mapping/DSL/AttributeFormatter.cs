/*
 * Base for formatters configured by one attribute of a mapping element. It keeps the attribute
 * name and value, leaves FormatValue to subclasses, and by default feeds them the element's text.
 */
using System;
using System.Xml.Linq;

namespace BRINEMEX.IO.Mapping.DSL
{
    public abstract class AttributeFormatter : IMappingFormatter
    {
        protected AttributeFormatter(XName name, string value)
        {
            // The name is required; the value may be null or empty.
            this.Name = name ?? throw new ArgumentNullException(nameof(name));
            this.Value = value;
        }

        public XName Name { get; private set; }
        public string Value { get; private set; }

        public abstract string FormatValue(string value);

        public virtual XAttribute Serialize()
        {
            XAttribute attr = null;
            // A null or empty value means no attribute is written, so Serialize may return null.
            if (!string.IsNullOrEmpty(this.Value))
            {
                attr = new XAttribute(this.Name, this.Value);
            }
            return attr;
        }

        public virtual string PreFormatValue(XElement source, IMappingInterpreter mapper, MappingContext context)
        {
            // A null source gives null.
            return source?.Value;
        }
    }
}

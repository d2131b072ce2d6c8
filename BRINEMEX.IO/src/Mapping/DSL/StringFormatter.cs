/*
 * Turns case, trim and truncate attributes into formatter objects that each change a string in one
 * way. The base Create picks the subclass from the attribute name, and each subclass checks its
 * value in its constructor. In every subclass, FormatValue applies the change and returns null or
 * empty input unchanged.
 */
namespace BRINEMEX.IO.Mapping.DSL
{
    using System;
    using System.Xml.Linq;

    public abstract class StringFormatter : AttributeFormatter
    {
        protected StringFormatter(XName name, string value)
            : base(name, value)
        { }

        /// <summary>
        /// A null value gives a null formatter, meaning the option is absent; a value that is
        /// empty, or whose name is not case, trim or truncate, leaves formatter null and throws.
        /// </summary>
        public static StringFormatter Create(XObject source, XName name, string value)
        {
            StringFormatter formatter = null;
            if (!string.IsNullOrEmpty(value))
            {
                if (name == MappingName.@case)
                {
                    formatter = new StringCaseFormatter(source, value);
                }
                else if (name == MappingName.trim)
                {
                    formatter = new StringTrimFormatter(source, value);
                }
                else if (name == MappingName.truncate)
                {
                    formatter = new StringTruncateFormatter(source, value);
                }
            }
            if (formatter == null && value != null)
            {
                throw new MappingException(source, $"Unexpected string formatter {name}='{value}'");
            }
            return formatter;
        }

        /// <summary>
        /// A null attribute passes a null name and value, so it yields null instead of throwing.
        /// </summary>
        public static StringFormatter Create(XAttribute source)
        {
            return Create(source?.Parent, source?.Name, source?.Value);
        }

        public static implicit operator StringFormatter(XAttribute source)
        {
            return Create(source);
        }
    }

    public class StringCaseFormatter : StringFormatter
    {
        public StringCaseFormatter(XObject source, string value)
            : base(MappingName.@case, value)
        {
            if (!MappingName.CaseOption.IsValid(value))
            {
                throw new MappingException(source, "Unknown string case formatter option '" + value + "'");
            }
        }
        /// <summary>
        /// Goes through the base Create, so null gives null and an invalid option throws a
        /// MappingException with no source object.
        /// </summary>
        public static StringCaseFormatter Create(string @case)
        {
            return Create(null, MappingName.@case, @case) as StringCaseFormatter;
        }

        public override string FormatValue(string value)
        {
            var formatted = value;
            if (!string.IsNullOrEmpty(value))
            {
                // Only lower and upper change the text, using the invariant culture; any other
                // valid option passes the text through.
                switch (this.Value)
                {
                    case "lower":
                        formatted = formatted.ToLowerInvariant();
                        break;
                    case "upper":
                        formatted = formatted.ToUpperInvariant();
                        break;
                    default:
                        break;
                }
            }
            return formatted;
        }
    }

    public class StringTrimFormatter : StringFormatter
    {
        public StringTrimFormatter(XObject source, string value)
            : base(MappingName.trim, value)
        {
            if (!MappingName.TrimOption.IsValid(value))
            {
                throw new MappingException(source, "Unknown string trim formatter option '" + value + "'");
            }
        }

        public static StringTrimFormatter Create(string trim)
        {
            return Create(null, MappingName.trim, trim) as StringTrimFormatter;
        }

        public override string FormatValue(string value)
        {
            var formatted = value;
            if (!string.IsNullOrEmpty(value))
            {
                // left, right and all trim whitespace at the start, the end or both ends; any
                // other valid option leaves the string as it is.
                switch (this.Value)
                {
                    case "left":
                        formatted = formatted.TrimStart();
                        break;
                    case "right":
                        formatted = formatted.TrimEnd();
                        break;
                    case "all":
                        formatted = formatted.Trim();
                        break;
                    default:
                        break;
                }
            }
            return formatted;
        }
    }

    public class StringTruncateFormatter : StringFormatter
    {
        public StringTruncateFormatter(XObject source, int value)
            : base(MappingName.truncate, $"{value}")
        {
            if (value < 0)
            {
                throw new MappingException(source, $"Unsupported truncate value '{value}'");
            }
        }
        /// <summary>
        /// TruncateValue parses the text, so a value that is not a number fails with the exception
        /// from Int32.Parse rather than a MappingException.
        /// </summary>
        public StringTruncateFormatter(XObject source, string value)
            : base(MappingName.truncate, value)
        {
            if (this.TruncateValue < 0)
            {
                throw new MappingException(source, "Unsupported truncate value '" + value + "'");
            }
        }
        /// <summary>
        /// Passes the number as text through the base Create, so the string constructor does the
        /// check and -1 throws.
        /// </summary>
        public static StringTruncateFormatter Create(int truncate)
        {
            return Create(null, MappingName.truncate, $"{truncate}") as StringTruncateFormatter;
        }

        /// <summary>
        /// Yields null when the attribute maps to a different formatter type, because of the as
        /// cast.
        /// </summary>
        public static implicit operator StringTruncateFormatter(XAttribute source)
        {
            return Create(source) as StringTruncateFormatter;
        }

        /// <summary>
        /// Parsed from Value on every read.
        /// </summary>
        public int TruncateValue
        {
            get { return Int32.Parse(this.Value); }
        }

        public override string FormatValue(string value)
        {
            var formatted = value;
            if (!string.IsNullOrEmpty(value))
            {
                var truncateValue = this.TruncateValue;
                // Zero means no truncation; with a limit of 3, "abcdef" becomes "abc" and "ab"
                // stays unchanged.
                if (truncateValue > 0 && value.Length > truncateValue)
                {
                    formatted = value.Substring(0, truncateValue);
                }
            }
            return formatted;
        }
    }
}

/*
 * Implements the character-encoding formatter and its three options, each of which HTML-decodes
 * the value and then re-encodes it. Create maps the option string to a subclass. The decimal and
 * hexadecimal options then turn single-character references into numeric ones, while
 * entity-reference keeps the named references HttpUtility produces. CharacterEncodingOption holds
 * the accepted strings.
 */
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;
using BRINEMEX.IO.Mapping.DSL;

namespace BRINEMEX.IO.Mapping.DSL
{
    public abstract class CharacterEncodingFormatter : AttributeFormatter
    {
        /// <summary>
        /// Every subclass reports the character-encoding attribute name with its option string as
        /// the value, so Serialize writes the option back.
        /// </summary>
        protected CharacterEncodingFormatter(string value) : base(MappingName.character_encoding, value)
        {
        }

        public static CharacterEncodingFormatter Create(XElement source, string value)
        {
            CharacterEncodingFormatter formatter = null;
            // Null or empty yields no formatter. Any other string that is not one of the three
            // options throws.
            if (!string.IsNullOrEmpty(value))
            {
                switch (value)
                {
                    case CharacterEncodingOption.@decimal:
                        formatter = new CharacterEncodingDecFormatter();
                        break;

                    case CharacterEncodingOption.entity_reference:
                        formatter = new CharacterEncodingEntRefFormatter();
                        break;

                    case CharacterEncodingOption.hexadecimal:
                        formatter = new CharacterEncodingHexFormatter();
                        break;
                }

                if (formatter == null && value != null)
                {
                    throw new MappingException(source, "Unknown character encoding option '" + value + "'");
                }
            }

            return formatter;
        }
    }

    public class CharacterEncodingDecFormatter : CharacterEncodingFormatter
    {
        public CharacterEncodingDecFormatter()
            : base(CharacterEncodingOption.@decimal)
        {
        }

        public override string FormatValue(string value)
        {
            string formatted = value;
            if (!string.IsNullOrEmpty(value))
            {
                // Decoding first avoids double encoding already-escaped input, for example
                // &amp;amp;.
                formatted = HttpUtility.HtmlDecode(formatted);
                formatted = HttpUtility.HtmlEncode(formatted);
                // Numeric references are left alone; for example &amp; becomes &#38;.
                formatted = Regex.Replace(formatted, @"&[^#\s;][^\s;]+;", m =>
                {
                    string str = HttpUtility.HtmlDecode(m.Value);
                    string entref = m.Value;
                    // Only references that decode to a single character are replaced. A reference
                    // HttpUtility does not recognise decodes to itself and stays as written.
                    if (str.Length == 1)
                    {
                        // The number is the UTF-16 char value: &lt; decodes to '<' and becomes
                        // &#60;.
                        entref = string.Format("&#{0};", (int)str[0]);
                    }
                    return entref;
                });
            }

            return formatted;
        }
    }

    public class CharacterEncodingEntRefFormatter : CharacterEncodingFormatter
    {
        public CharacterEncodingEntRefFormatter()
            : base(CharacterEncodingOption.entity_reference)
        {

        }

        public override string FormatValue(string value)
        {
            string formatted = value;
            if (!string.IsNullOrEmpty(value))
            {
                formatted = HttpUtility.HtmlDecode(formatted);
                // The output uses HttpUtility's own names, so a<b becomes a&lt;b. Decoding first
                // keeps an input &lt; from turning into &amp;lt;.
                formatted = HttpUtility.HtmlEncode(formatted);
            }

            return formatted;
        }
    }

    public class CharacterEncodingHexFormatter : CharacterEncodingFormatter
    {
        public CharacterEncodingHexFormatter()
            : base(CharacterEncodingOption.hexadecimal)
        {
        }

        public override string FormatValue(string value)
        {
            string formatted = value;
            if (!string.IsNullOrEmpty(value))
            {
                formatted = HttpUtility.HtmlDecode(formatted);
                formatted = HttpUtility.HtmlEncode(formatted);
                // Unlike the decimal pattern, this one also matches numeric references, so those
                // that HtmlEncode emits are rewritten in hex as well.
                formatted = Regex.Replace(formatted, @"&[^\s;]+;", m =>
                {
                    string str = HttpUtility.HtmlDecode(m.Value);
                    string entref = m.Value;
                    // A reference that decodes to two chars, as a numeric reference beyond U+FFFF
                    // does, is kept as written.
                    if (str.Length == 1)
                    {
                        // X5 pads to five uppercase hex digits: '<' (60) becomes &#x0003C;.
                        entref = string.Format("&#x{0:X5};", (int)str[0]);
                    }
                    return entref;
                });
            }

            return formatted;
        }
    }

    public static class CharacterEncodingOption
    {
        public const string @decimal = "decimal";
        public const string entity_reference = "entity-reference";
        public const string hexadecimal = "hexadecimal";

        /// <summary>
        /// entity-reference is the option reported as the default.
        /// </summary>
        public static string Default { get { return CharacterEncodingOption.entity_reference; } }

        public static bool IsValid(string value)
        {
            bool output = false;
            if (value == CharacterEncodingOption.@decimal || value == CharacterEncodingOption.entity_reference || value == CharacterEncodingOption.hexadecimal)
            {
                output = true;
            }

            // Null or empty also counts as valid, matching Create, which treats it as no encoding.
            return output || string.IsNullOrEmpty(value);
        }
    }
}

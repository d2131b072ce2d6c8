using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.Serialization;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.Utilities
{
    /// <summary>
    /// Formats the XML into common format
    /// </summary>
    public static class XmlFormatter
    {
        /// <summary>
        /// Boolean the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        public static Boolean BooleanValue(this XAttribute x)
        {
            // A missing attribute and an unparsable value both read as false. Boolean.TryParse
            // accepts only "true" or "false" in any case, so "1" or "yes" read as false.
            if (x == null)
            {
                return false;
            }

            bool result = false;
            if (Boolean.TryParse(x.Value, out result))
            {
                return result;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Boolean the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        public static Boolean BooleanValue(this XElement x)
        {
            if (x == null)
            {
                return false;
            }

            bool result = false;
            if (Boolean.TryParse(x.Value, out result))
            {
                return result;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Boolean the true value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        public static Boolean BooleanTrueValue(this XAttribute x)
        {
            // The opposite default of BooleanValue: a missing attribute or an unparsable value
            // reads as true, and only an explicit "false" gives false.
            if (x == null)
            {
                return true;
            }

            bool result = false;
            if (Boolean.TryParse(x.Value, out result))
            {
                return result;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Boolean the null value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        public static Boolean? BooleanNullValue(XAttribute x)
        {
            // Tri-state: null means the attribute is missing or not a valid boolean, so callers
            // can tell this from an explicit false.
            if (x == null)
            {
                return null;
            }

            bool result = false;
            if (Boolean.TryParse(x.Value, out result))
            {
                return result;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Strings the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        public static String StringValue(this XAttribute x)
        {
            // Returns null only for a missing attribute. A present but empty attribute gives an
            // empty string.
            return x == null ? null :  x.Value;
        }
        /// <summary>
        /// Bytes the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        public static Byte? ByteValue(XAttribute x)
        {
            if (x == null)
            {
                return null;
            }

            byte result = 0;
            if (Byte.TryParse(x.Value, out result))
            {
                return result;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Bytes the safe.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        public static Byte? ByteSafe(XAttribute x)
        {
            // Unlike ByteValue, this never returns null. A missing, non-numeric or out-of-range
            // value such as "300" yields 0, because TryParse leaves result at 0 when it fails.
            byte result = 0;

            if (x != null)
            {
                Byte.TryParse(x.Value, out result);
            }

            return result;
        }

        /// <summary>
        /// Ubytes the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        public static UInt16? UShortValue(XAttribute x)
        {
            if (x == null)
            {
                return null;
            }

            // Values outside 0..65535 or with a minus sign fail to parse and give null rather than
            // being clipped.
            ushort result = 0;
            if (UInt16.TryParse(x.Value, out result))
            {
                return result;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Shorts the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        public static Int16? ShortValue(XAttribute x)
        {
            if (x == null)
            {
                return null;
            }

            short result = 0;
            if (Int16.TryParse(x.Value, out result))
            {
                return result;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Us the int value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        public static UInt32? UIntValue(XAttribute x)
        {
            if (x == null)
            {
                return null;
            }

            uint result = 0;
            if (UInt32.TryParse(x.Value, out result))
            {
                return result;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Integers the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>       
        public static Int32? IntValue(XAttribute x)
        {
            if (x == null)
            {
                return null;
            }

            int result = 0;
            if (Int32.TryParse(x.Value, out result))
            {
                return result;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Doubles the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        public static Double? DoubleValue(XAttribute x)
        {
            if (x == null)
            {
                return null;
            }
            double result = 0d;
            // Parsed with the current culture, so "1.5" may fail or read differently where the
            // decimal separator is a comma.
            if (Double.TryParse(x.Value, out result))
            {
                return result;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Dates the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        public static DateTime? DateValue(this XAttribute x)
        {
            if (x == null)
            {
                return null;
            }

            // Any exception from the conversion is turned into null, so a badly formatted date
            // cannot be told apart from a missing one.
            try
            {
                return Conversion.ConvertToDateNull(x.Value);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Dates the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        public static DateTime? DateValue(this XElement x)
        {
            if (x == null)
            {
                return null;
            }

            try
            {
                return Conversion.ConvertToDateNull(x.Value);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Guids the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        public static Guid? GuidValue(XAttribute x)
        {
            if (x == null)
            {
                return null;
            }

            Guid result = Guid.Empty;
            if (Guid.TryParse(x.Value, out result))
            {
                return result;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Elements the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        public static String ElementValue(this XElement x)
        {
            return x == null ? null : x.Value;
        }
        /// <summary>
        /// Elements the children.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        public static IEnumerable<XElement> ElementChildren(XElement x)
        {
            // Returns null rather than an empty sequence for a missing element, so callers must
            // check before enumerating.
            return x == null ? null : x.Elements();
        }

        /// <summary>
        /// Identifiers the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        public static Identifier IdentifierValue(XAttribute x)
        {
            // A call with only one argument binds to this overload, because C# prefers the
            // overload that needs no optional parameter.
            if (x == null || string.IsNullOrEmpty(x.Value))
            {
                return null;
            }

            return IDT.Parse(x.Value);
        }
        /// <summary>
        /// Identifiers the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="repeats">if set to <c>true</c> [repeats].</param>
        /// <returns></returns>
        public static Identifier IdentifierValue(XAttribute x, bool repeats = false)
        {
            if (x == null || string.IsNullOrEmpty(x.Value))
            {
                return null;
            }
            
            // A value containing "++" goes to the keyword parser. A true repeats flag passes 0 to
            // the parser, and false passes null.
            if (!x.Value.Contains("++"))
            {
                return IDT.Parse(x.Value, repeats ? 0: null);
            }
            else
            {
                return IDT.ParseKeyword(x.Value, repeats ? 0 : null);
            }
        }
        /// <summary>
        /// Paths the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        public static IdentifierPath PathValue(XAttribute x)
        {
            if (x == null || string.IsNullOrEmpty(x.Value))
            {
                return null;
            }

            return IDT.ParsePath(x.Value);
        }
        /// <summary>
        /// Relevances the value.
        /// </summary>
        /// <param name="inc">The inc.</param>
        /// <param name="exc">The exc.</param>
        /// <returns></returns>
        public static IRelevance RelevanceValue(XAttribute inc, XAttribute exc)
        {
            // Missing attributes are passed on as null rather than as empty strings.
            return RelevanceBuilder.Deserialize(inc == null ? null : inc.Value, exc == null ? null : exc.Value);
        }

        public static string CleanXml(string input)
        {
            string result = input;

            string badCharacters = "#x((10?|[2-F])FFF[EF]|FDD[0-9A-F]|[19][0-9A-F]|7F|8[0-46-9A-F]|0?[1-8BCEF])";
            Regex regCleanXml = new Regex("&" + badCharacters + ";");
            
            if (regCleanXml.IsMatch(result))
            {
                result = regCleanXml.Replace(result, string.Empty);
            }
            return result;

        }

        /// <summary>
        /// Writes the stream.
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <returns></returns>
        public static byte[] WriteStream(XElement xml)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                // Saves the whole element with an XML declaration. It throws if xml is null.
                xml.Save(memory);
                return memory.ToArray();
            }
        }

        /// <summary>
        /// Reads the stream.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <returns></returns>
        public static XElement ReadStream(byte[] bytes)
        {
            XElement xml = null;
            using (MemoryStream memory = new MemoryStream())
            {
                memory.Write(bytes, 0, bytes.Length);
                // The position must be rewound to 0 after Write, or Load would start reading at
                // the end of the stream.
                memory.Position = 0;
                xml = XElement.Load(memory);
            }
            return xml;
        }
    }
}

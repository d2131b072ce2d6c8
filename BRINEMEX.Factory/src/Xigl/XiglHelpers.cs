/*
 * Static helpers that turn keyword and group strings into numbers and identifiers, plus lookups
 * for province and language codes. RecurseTocXml uses GetLanguage for label lang attributes.
 * Keyword parsing moves a trailing A or B into a suffix of '1' or '2'. The public helpers throw on
 * unreadable input, and only the private nullable parsers return null.
 */
using System;
using System.Linq;
using System.Diagnostics;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Xigl
{
    public static class XiglHelpers
    {
        #region methods

        [DebuggerStepThrough]
        private static int? GetKWID(object obj, ref string suffix)
        {
            string kw_text;
            if (obj == null) kw_text = null;
            else throw new Exception("Unknown Type");

            if (kw_text.EndsWith("A"))
            {
                suffix = "1";
                kw_text = kw_text.TrimEnd('A');
            }

            if (kw_text.EndsWith("B"))
            {
                suffix = "2";
                kw_text = kw_text.TrimEnd('B');
            }

            int id = -1;
            if (Int32.TryParse(kw_text, out id))
            {
                return id;
            }
            else return null;
        }

        /// <summary>
        /// Same parse as GetKewordID, with the suffix discarded.
        /// </summary>
        [DebuggerStepThrough]
        public static int GetKeywordID(string input)
        {
            char? suffix = null;
            return GetKewordID(input, ref suffix);
        }

        /// <summary>
        /// The suffix is reset to null first, then a trailing 'A' sets '1' and a trailing 'B' sets
        /// '2', the B check running after the A strip. TrimEnd removes every trailing copy, so
        /// "1234AA" gives 1234 with '1' and "12BA" gives 12 with '2'. A null, empty or non-numeric
        /// rest throws.
        /// </summary>
        [DebuggerStepThrough]
        public static int GetKewordID(string input, ref char? suffix)
        {
            if (String.IsNullOrEmpty(input))
            {
                throw new Exception("KeywordID cannot be null.");
            }

            suffix = null;

            if (input.EndsWith("A"))
            {
                suffix = '1';
                input = input.TrimEnd('A');
            }

            if (input.EndsWith("B"))
            {
                suffix = '2';
                input = input.TrimEnd('B');
            }

            int id = -1;
            if (Int32.TryParse(input, out id))
            {
                return id;
            }
            else throw new Exception("Keyword not readable.");
        }

        /// <summary>
        /// Builds an Enum identifier from a group string. Input without an underscore is read as
        /// just the Main number. Otherwise each segment is read by its first letter: G or S sets
        /// Secondary, E sets Tertiary unless it is 0, and K sets Main; any other letter throws. For
        /// example, "K12_G3_E0" gives Main 12 and Secondary 3.
        /// </summary>
        [DebuggerStepThrough]
        internal static Identifier GetGroupHeader(
            string input,
            short? occurs = null)
        {
            // Throw away building here, don't care about the order and must manualy specify the KID, INST PARTS
            IdentBuilder builder = new IdentBuilder(IdentifierType.Enum);
            if (string.IsNullOrEmpty(input))
            {
                return null;
            }

            // ".." counts as a separator, so "K12..G3" is read like "K12_G3".
            input = input.Replace("..", "_");

            string[] allparts = input.Split('_');

            if (!input.Contains('_'))
            {
                builder.AddPart(PartKey.Main, OnlyInt(input));
            }
            else if (allparts.Length > 0)
            {
                foreach (string part in allparts)
                {
                    switch (part[0])
                    {
                        case 'G':
                        case 'S':
                            builder.AddPart(PartKey.Secondary, OnlyInt(part.Substring(1)));
                            break;

                        case 'E':
                            int part_assignment = OnlyInt(part.Substring(1));
                            if (part_assignment != 0)
                            {
                                builder.AddPart(PartKey.Tertiary, part_assignment);
                            }
                            break;

                        case 'K':
                            builder.AddPart(PartKey.Main, OnlyInt(part.Substring(1)));
                            break;

                        default:
                            throw new Exception("Error splitting ID: " + input);
                    }
                }
            }
            else
            {
                builder.AddPart(PartKey.Main, OnlyInt(input));
            }

            // Any occurs value, even 0, adds instance part 0.
            if (occurs.HasValue)
            {
                builder.AddInstance(0);
            }

            return builder.Complete();
        }

        /// <summary>
        /// Non-integer text throws, with the same message used for a null keyword.
        /// </summary>
        [DebuggerStepThrough]
        private static int OnlyInt(string val)
        {
            int integer = 0;
            if (int.TryParse(val, out integer))
                return integer;
            throw new Exception("KeywordID cannot be null.");
        }

        [DebuggerStepThrough]
        private static int? NullOrInt(string val)
        {
            int integer = 0;
            if (Int32.TryParse(val, out integer))
                return integer;
            return null;
        }

        /// <summary>
        /// Text that is not a number, or is outside the short range, gives null.
        /// </summary>
        [DebuggerStepThrough]
        private static short? ShortOrInt(string val)
        {
            short integer = 0;
            if (Int16.TryParse(val, out integer))
                return integer;
            return null;
        }

        /// <summary>
        /// Only these five exact, case-sensitive strings map to 1 through 5; anything else, null
        /// included, throws.
        /// </summary>
        public static short ProvinceCode(string province)
        {
            switch (province)
            {
                case "none":
                    return 1;

                case "QC":
                    return 2;

                case "ON":
                    return 3;

                case "AL":
                    return 4;

                case "BC":
                    return 5;

                default:
                    throw new Exception("Province string not recognised.");
            }
        }

        /// <summary>
        /// Null or empty input throws NullReferenceException. "f", "fr", "e" and "en" match in any
        /// case, and anything else goes to Enum.Parse, which matches member names case-sensitively
        /// and throws ArgumentException when no name matches.
        /// </summary>
        public static LanguageEnum GetLanguage(string input)
        {
            if (String.IsNullOrEmpty(input)) throw new NullReferenceException();

            if (String.Compare("f", input, true) == 0 || String.Compare("fr", input, true) == 0)
                return LanguageEnum.F;
            if (String.Compare("e", input, true) == 0 || String.Compare("en", input, true) == 0)
                return LanguageEnum.E;

            return (LanguageEnum)Enum.Parse(typeof(LanguageEnum), input);
        }

        #endregion methods
    }
}

/*
 * Static helpers shared by the binary readers and writers. They cover the legacy text encodings
 * and separator symbols, mapping between item type letters and reserved header/sentinel keyword
 * IDs, and splitting a string at its first separator. They also supply the default field text for
 * a keyword data type. Everything is stateless apart from the encodings and symbols, which are
 * created once when the class initialises.
 */
using System;
using System.Text;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.Binary
{
    public static class BinaryHelper
    {
        internal const int EOF = -1;
        internal const char SEP_NULL = '\0';
        internal const char SEP_SPACE = ' ';
        internal const string ZERO_STRING = "0";

        /// <summary>
        /// Creates a new Encoding lookup on every access, unlike the two cached properties below.
        /// </summary>
        [Obsolete("Consider using the VREncoding or the LegacyDataEncoding properties instead.")]
        public static Encoding LegacyEncoding
        {
            get
            {
                return Encoding.GetEncoding(1252);
            }
        }

        public static Encoding LegacyVREncoding { get; } = Encoding.GetEncoding(850);
        public static Encoding LegacyDataEncoding { get; } = Encoding.GetEncoding(1252);

        /// <summary>
        /// A single character obtained by decoding one byte with the data encoding. It is fixed
        /// once at type initialisation.
        /// </summary>
        internal static readonly char ESCSYM /* 'ñ' */ 
            = BinaryHelper.LegacyDataEncoding.GetString(new byte[] { 0xf1 })[0];

        /// <summary>
        /// The escape symbol followed by two spaces, used as a multi-character separator with the
        /// string overload of DivideString.
        /// </summary>
        internal static readonly string SEP_OTHER = $"{ESCSYM}  ";

        /// <summary>
        /// Only 'G' and 'S' are accepted; any other letter throws. TypeToBinarySentinel follows the
        /// same rule.
        /// </summary>
        public static int TypeToBinaryHeader(this char type)
        {
            switch (type)
            {
                case 'G':
                    return ReservedKeywordID.GROUP_HEADER;
                case 'S':
                    return ReservedKeywordID.SUB_GROUP_HEADER;
                default:
                    throw new InvalidOperationException();
            }
        }

        public static int TypeToBinarySentinel(this char type)
        {
            switch (type)
            {
                case 'G':
                    return ReservedKeywordID.GROUP_SENTINEL;
                case 'S':
                    return ReservedKeywordID.SUB_GROUP_SENTINEL;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Offsets an enum ID into the jurisdiction keyword range. For example, 0 maps to
        /// JURISDICTION_START. Results above JURISDICTION_END throw.
        /// </summary>
        public static int AltJToBinaryKeyword(int enumID)
        {
            var result = enumID + ReservedKeywordID.JURISDICTION_START;
            if (result > ReservedKeywordID.JURISDICTION_END)
            {
                throw new InvalidOperationException();
            }
            return result;
        }

        /// <summary>
        /// Reserved header and sentinel IDs are tested before the jurisdiction range. IDs of zero
        /// or below give 'X', and any other positive ID outside the range gives 'K'.
        /// </summary>
        public static char KeywordToType(int keywordID)
        {
            if (keywordID > 0)
            {
                switch (keywordID)
                {
                    case ReservedKeywordID.SUB_GROUP_HEADER:
                    case ReservedKeywordID.SUB_GROUP_SENTINEL:
                        return 'S';
                    case ReservedKeywordID.GROUP_HEADER:
                    case ReservedKeywordID.GROUP_SENTINEL:
                        return 'G';
                    default:
                        if (keywordID >= ReservedKeywordID.JURISDICTION_START && keywordID <= ReservedKeywordID.JURISDICTION_END)
                        {
                            return 'J';
                        }
                        return 'K';
                }
            }
            return 'X';
        }

        /// <summary>
        /// Splits at the first separator only. For example, "A|B|C" with '|' returns "A" with
        /// remainder "B|C". Without a separator it returns the whole string and a null remainder,
        /// and a null input gives null for both.
        /// </summary>
        internal static string DivideString(char sep, string initialString, out string remainder)
        {
            string result = null;
            if (initialString != null)
            {
                var parts = initialString.Split(new Char[] { sep }, 2);
                remainder = parts.Length > 1 ? parts[1] : null;
                result = parts[0];
            }
            else
            {
                remainder = null;
            }
            return result;
        }

        internal static string DivideString(string sep, string initialString, out string remainder)
        {
            string result = null;
            if (initialString != null)
            {
                var parts = initialString.Split(new String[] { sep }, 2, (StringSplitOptions.None));
                remainder = parts.Length > 1 ? parts[1] : null;
                result = parts[0];
            }
            else
            {
                remainder = null;
            }
            return result;
        }


        /// <summary>
        /// A null type and any type not listed below give null. Listed enum and padded numeric
        /// types give an empty string, and plain numeric types give "0".
        /// </summary>
        internal static string TypeToDefaultValue(this KeywordDataType? type)
        {
            string result = null;

            if (type != null)
            {
                switch (type)
                {
                    case KeywordDataType.ENM:
                    case KeywordDataType.NUM0:
                    case KeywordDataType.NUM00:
                    case KeywordDataType.NUM000:
                    case KeywordDataType.NUM000000:
                    case KeywordDataType.NUM0000000:
                    case KeywordDataType.NUMVarReverseDecimal:
                    case KeywordDataType.SPACEDNUM0:
                    case KeywordDataType.SPACEDNUM00:
                    case KeywordDataType.SPACEDNUM000:
                    case KeywordDataType.SPACEDNUM0000:
                        result = string.Empty;
                        break;
                    case KeywordDataType.NUM:
                    case KeywordDataType.NUM3:
                    case KeywordDataType.NUM6:
                    case KeywordDataType.NUM9:
                    case KeywordDataType.NUMVar:
                    case KeywordDataType.NUMVar3:
                        result = BinaryHelper.ZERO_STRING;
                        break;
                }
            }

            return result;
        }

    }
}

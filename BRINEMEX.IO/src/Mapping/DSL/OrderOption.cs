/*
 * Converts sort-order text to and from XmlSortOrder.
 */
namespace BRINEMEX.IO.Mapping.DSL
{
    using System;
    using System.Linq;
    using System.Xml.XPath;

    public static class OrderOption
    {
        public const string ascending = "ascending";
        public const string descending = "descending";

        public static string Default { get { return ascending; } }

        /// <summary>
        /// Matching ignores case, so "Descending" parses; an unknown name throws.
        /// </summary>
        public static XmlSortOrder Parse(string value)
        {
            return (XmlSortOrder)Enum.Parse(typeof(XmlSortOrder), value, true);
        }

        public static string Serialize(XmlSortOrder value)
        {
            return string.Format("{0}", value).ToLowerInvariant();
        }

        /// <summary>
        /// Null or empty counts as valid, meaning Default; otherwise the match is exact and
        /// case-sensitive, unlike Parse.
        /// </summary>
        public static bool IsValid(string value)
        {
            return string.IsNullOrEmpty(value) || new[] { ascending, descending }.Contains(value);
        }
    }
}

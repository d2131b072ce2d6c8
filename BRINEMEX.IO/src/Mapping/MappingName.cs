/*
 * MappingName holds the XML names that make up the mapping vocabulary. Every keyword is a local
 * name in the mapping namespace, so code can test element and attribute names by comparing XName
 * values directly. The temp namespace is internal. Mapper strips both namespaces, along with
 * declarations of them, from its output. The nested Diagnostics class puts the diag element in its
 * own namespace, but its attribute names carry no namespace. CaseOption and TrimOption list the
 * accepted option strings and validate them, treating null or empty as not set.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace BRINEMEX.IO.Mapping
{
    public static class MappingName
    {
        /// <summary>
        /// Besides naming keywords, this namespace's URI is compared against attribute values in
        /// Mapper to drop xmlns declarations.
        /// </summary>
        public static readonly XNamespace nsmap = "http://conversions.example/v1/mapping";
        /// <summary>
        /// Names in this namespace are also stripped from mapped output.
        /// </summary>
        internal static readonly XNamespace nstemp = "http://conversions.example/v1/mapping/temp";
        /// <summary>
        /// XNamespace.GetName returns atomized XName instances, so == comparisons against these
        /// fields are reliable.
        /// </summary>
        private static XName GetQName(string localName)
        {
            return nsmap.GetName(localName);
        }
        /// <summary>
        /// True only for the mapping namespace, not for the temp or diagnostics namespaces.
        /// </summary>
        public static bool IsName(XName name) { return name.Namespace == nsmap; }

        /// <summary>
        /// Static initializers run in textual order, so nsmap must stay declared above these
        /// fields; otherwise GetQName would read a null namespace and throw during type
        /// initialization.
        /// </summary>
        public static readonly XName apply = GetQName("apply");
        public static readonly XName apply_template = GetQName("apply-template");
        public static readonly XName attribute = GetQName("attribute");
        public static readonly XName auto_instance = GetQName("auto-instance");
        public static readonly XName boolean_format = GetQName("boolean-format");
        public static readonly XName by = GetQName("by");
        /// <summary>
        /// The @ prefix lets C# keywords such as case, default, if and namespace serve as field
        /// names.
        /// </summary>
        public static readonly XName @case = GetQName("case");
        public static readonly XName character_encoding = GetQName("character-encoding");
        public static readonly XName choose = GetQName("choose");
        public static readonly XName copy = GetQName("copy");
        public static readonly XName data_type = GetQName("data-type");
        public static readonly XName date_format = GetQName("date-format");
        public static readonly XName decimal_digits = GetQName("decimal-digits");
        public static readonly XName decimal_format = GetQName("decimal-format");
        public static readonly XName decimal_separator = GetQName("decimal-separator");
        public static readonly XName @default = GetQName("default");
        public static readonly XName false_value = GetQName("false-value");
        public static readonly XName format = GetQName("format");
        public static readonly XName from = GetQName("from");
        public static readonly XName grouping_separator = GetQName("grouping-separator");
        public static readonly XName id = GetQName("id");
        public static readonly XName @if = GetQName("if");
        public static readonly XName include = GetQName("include");
        public static readonly XName index = GetQName("index");
        public static readonly XName join = GetQName("join");
        public static readonly XName match = GetQName("match");
        public static readonly XName message = GetQName("message");
        public static readonly XName name = GetQName("name");
        public static readonly XName @namespace = GetQName("namespace");
        public static readonly XName on = GetQName("on");
        public static readonly XName order = GetQName("order");
        public static readonly XName otherwise = GetQName("otherwise");
        public static readonly XName output_format = GetQName("output-format");
        public static readonly XName param = GetQName("param");
        public static readonly XName pattern = GetQName("pattern");
        public static readonly XName pick = GetQName("pick");
        public static readonly XName pre_format = GetQName("pre-format");
        public static readonly XName select = GetQName("select");
        public static readonly XName set = GetQName("set");
        public static readonly XName sort = GetQName("sort");
        public static readonly XName string_format = GetQName("string-format");
        public static readonly XName template = GetQName("template");
        public static readonly XName template_for = GetQName("template-for");
        public static readonly XName test = GetQName("test");
        public static readonly XName trim = GetQName("trim");
        public static readonly XName true_value = GetQName("true-value");
        public static readonly XName truncate = GetQName("truncate");
        public static readonly XName use = GetQName("use");
        public static readonly XName value_for = GetQName("value-for");
        public static readonly XName value_of = GetQName("value-of");
        public static readonly XName variable = GetQName("variable");
        public static readonly XName when = GetQName("when");
        public static readonly XName with_param = GetQName("with-param");

        public static class Diagnostics
        {
            public static readonly XNamespace nsdiag = "http://conversions.example/v1/mapping/diagnostics";
            /// <summary>
            /// XNamespace plus string yields a qualified name in the diagnostics namespace.
            /// </summary>
            public static readonly XName diag = nsdiag + "diag";
            /// <summary>
            /// The implicit string conversion gives names with no namespace, so these match
            /// unqualified attributes.
            /// </summary>
            public static readonly XName ID = "ID";
            public static readonly XName A = "A";
            public static readonly XName J = "J";
            public static readonly XName arg = "arg";
        }

        internal static class CaseOption
        {
            public const string as_is = "as-is";
            public const string lower = "lower";
            public const string upper = "upper";
            /// <summary>
            /// Null or empty counts as valid (option absent); otherwise the match is ordinal and
            /// case-sensitive, so "Upper" fails.
            /// </summary>
            public static bool IsValid(string value)
            {
                return 
                    string.IsNullOrEmpty(value) ||
                    ( new[] { as_is, lower, upper } ).Contains( value );
            }
        }
        internal static class TrimOption
        {
            public const string all = "all";
            public const string left = "left";
            public const string right = "right";
            /// <summary>
            /// Same rule as CaseOption: empty means unset, and "Left" is rejected while "left"
            /// passes.
            /// </summary>
            public static bool IsValid(string value)
            {
                return
                    string.IsNullOrEmpty(value) ||
                    ( new[] { all, left, right } ).Contains( value );
            }
        }
    }
}

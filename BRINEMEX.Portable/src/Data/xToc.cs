/*
 * A node in a table-of-contents tree. It holds an identifier, a TocType, child nodes, expressions,
 * a template flag, a position index, optional maximum occurrences, a page, a value, relevance,
 * visibility and enabled flags, and label and tooltip text.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Portable.Common;

namespace BRINEMEX.Portable.Data
{
    [DataContract]
    public class xToc
    {
        [DataMember]
        public xIdentifier ID { get; set; }
        [DataMember]
        public TocType Type { get; set; }
        [DataMember]
        public List<xToc> Children { get; set; }
        [DataMember]
        public List<xExpression> Expressions { get; set; }

        [DataMember]
        public bool Template { get; set; }
        /// <summary>
        /// A short, so positions range from -32768 to 32767; nothing here keeps the index unique
        /// among siblings.
        /// </summary>
        [DataMember]
        public short Index { get; set; }
        [DataMember]
        public short? MaxOccurs { get; set; }
        [DataMember]
        public string Page { get; set; }
        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public bool IsRelevant { get; set; }
        [DataMember]
        public bool IsVisible { get; set; }
        [DataMember]
        public bool IsEnabled { get; set; }
        [DataMember]
        public string Label { get; set; }
        [DataMember]
        public string Tooltip { get; set; }

    }
}

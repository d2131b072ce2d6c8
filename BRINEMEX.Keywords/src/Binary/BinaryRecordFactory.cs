/*
 * Gives out builders that all share one keyword dictionary and one formatter, both fixed when the
 * factory is built. It also makes the reserved framing records directly, with no builder involved.
 * A group is written as a header record followed by its sentinel, and subgroups follow the same
 * pattern. BuildRecord and the framing methods fill a private record type straight from their
 * arguments.
 */
#region Using Directives

using System.Diagnostics;

using BRINEMEX.Infrastructure.Keywords;

#endregion

namespace BRINEMEX.Keywords.Binary
{
        /// <summary>
        /// Creates builders that share one dictionary and formatter, plus the fixed framing records
        /// for groups, subgroups and jurisdictions.
        /// </summary>
        public class BinaryRecordFactory
        {
                /// <summary>
                /// A null formatter is swapped for DefaultTaxFieldFormatter, so FieldFormatter is
                /// never null. The dictionary is stored as given, even when it is null.
                /// </summary>
                public BinaryRecordFactory(IKeywordDictionary keywordDictionary, ITaxDataFieldFormatter formatter = null)
                {
                        KeywordDictionary = keywordDictionary;
                        FieldFormatter = formatter ?? new DefaultTaxFieldFormatter();
                }

                private IKeywordDictionary KeywordDictionary { get; set; }

                private ITaxDataFieldFormatter FieldFormatter { get; set; }

                public BinaryGroupBuilder StartGroup(int id) { return BinaryGroupBuilder.StartGroup(id, KeywordDictionary, FieldFormatter); }

                /// <summary>
                /// The subgroup builder gets no dictionary, unlike StartGroup and GetRecordBuilder.
                /// </summary>
                public BinarySubGroupBuilder GetSubGroupBuilder(int id) { return BinarySubGroupBuilder.StartSubGroup(id, null); }

                /// <summary>
                /// Every call returns a new builder. A builder's Build returns its own single
                /// record, so a reused builder would change records it has already handed out.
                /// </summary>
                public BinaryRecordBuilder GetRecordBuilder(int id) { return new BinaryRecordBuilder(id, KeywordDictionary, FieldFormatter); }

                /// <summary>
                /// Group header, 9998, carries the group number in Field1; CreateGroupSentinel's
                /// 9999 closes the group.
                /// </summary>
                public static IBinaryRecord CreateGroupHeaderKeyword(int g) { return new BinaryRecord { ID = ReservedKeywordID.GROUP_HEADER, Field1 = g.ToString() }; }

                /// <summary>
                /// Field1 and Field2 are left null, so the record carries only its ID.
                /// </summary>
                public static IBinaryRecord CreateGroupSentinel() { return new BinaryRecord { ID = ReservedKeywordID.GROUP_SENTINEL }; }

                /// <summary>
                /// Subgroup header 9988 and end marker 9989 follow the same header-then-sentinel
                /// pattern as groups.
                /// </summary>
                public static IBinaryRecord CreateSubGroupHeaderKeyword(int g) { return new BinaryRecord { ID = ReservedKeywordID.SUB_GROUP_HEADER, Field1 = g.ToString() }; }

                public static IBinaryRecord CreateSubGroupSentienl() { return new BinaryRecord { ID = ReservedKeywordID.SUB_GROUP_SENTINEL }; }

                /// <summary>
                /// Jurisdictions have an end record here but no matching header method.
                /// </summary>
                public static IBinaryRecord CreateJurisdictionSentinel() { return new BinaryRecord { ID = ReservedKeywordID.JURISDICTION_END }; }

                /// <summary>
                /// Values are stored exactly as given, with no formatting, no blank-to-null step
                /// and no "0" fill. For example, BuildRecord(5, null, "7") keeps Field1 null, while
                /// a builder's Build would set it to "0".
                /// </summary>
                public static IBinaryRecord BuildRecord(int id, string field1, string field2 = null, string otherText = null, string note = null)
                {
                        return new BinaryRecord { ID = id, Field1 = field1, Field2 = field2, OtherText = otherText, Note = note };
                }

                [DebuggerDisplay("{_DebuggerDisplay,nq}")]
                protected class BinaryRecord : IBinaryRecord
                {
                        public string Field1 { get; set; }

                        public string Field2 { get; set; }

                        public int ID { get; set; }

                        public string Note { get; set; }

                        public string OtherText { get; set; }

                        /// <summary>
                        /// The leading "*" in the debugger display tells these records apart from
                        /// records made by a builder.
                        /// </summary>
                        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                        private string _DebuggerDisplay => $"*{ID} '{Field1}' '{Field2}' '{OtherText}'";
                }
        }
}

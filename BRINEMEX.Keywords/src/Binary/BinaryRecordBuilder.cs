/*
 * Builds a single mutable record through chained setters and returns it from Build. The
 * constructor decides the field types from the dictionary and which field takes enum values. The
 * setters turn blank input into null and pass everything else through the field formatter for that
 * field's type.
 */
#region Using Directives

using System.Diagnostics;
using System.Linq;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;

#endregion

namespace BRINEMEX.Keywords.Binary
{
        /// <summary>
        /// Builds one record, formatting each field by the types the dictionary gives for the
        /// keyword; without a dictionary entry Field1 is a Number and Field2 is dropped, except in the
        /// static Build, which formats both as Numbers.
        /// </summary>
        public class BinaryRecordBuilder
        {
                public BinaryRecordBuilder(int keywordID, IKeywordDictionary dictionary = null, ITaxDataFieldFormatter formatter = null)
                {
                        _Built.ID = keywordID;
                        TypeField1 = KeywordDataType.Number;
                        IKeywordDefinition keyword = dictionary?.GetKeyword(keywordID);
                        if (keyword != null)
                        {
                                TypeField1 = keyword.TypeField1;
                                TypeField2 = keyword.TypeField2;
                                // The enum slot goes to Field1 when its type is EnumAmt or
                                // EnumLevel, otherwise to Field2 if that type qualifies. With
                                // neither, IndexOfEnum stays null and SetEnumValue does nothing.
                                KeywordDataType[] enumTypes = { KeywordDataType.EnumAmt, KeywordDataType.EnumLevel };
                                if (enumTypes.Contains(TypeField1)) { IndexOfEnum = 1; }
                                else if (TypeField2.HasValue && enumTypes.Contains(TypeField2.Value)) { IndexOfEnum = 2; }
                        }
                        // With no formatter given, DefaultTaxFieldFormatter is used, so
                        // FieldFormatter is never null when AddValue formats.
                        FieldFormatter = formatter ?? new DefaultTaxFieldFormatter();
                }

                /// <summary>
                /// Used only by the static Build, so no dictionary applies: both fields are
                /// formatted as a Number.
                /// </summary>
                private BinaryRecordBuilder() : this(0) { TypeField2 = KeywordDataType.Number; }

                public static IBinaryRecord Build(int id, object field1, object field2 = null, string other = null, string note = null)
                {
                        // The id set in the initializer replaces the 0 passed by the private
                        // constructor. The other text also goes through ConvertToString before the
                        // blank check.
                        return new BinaryRecordBuilder { KeywordID = id }.SetValue(1, field1).SetValue(2, field2).SetValue(0, other).SetNote(note).Build();
                }

                public int KeywordID { get => _Built.ID; set => _Built.ID = value; }

                public KeywordDataType TypeField1 { get; private set; }

                public KeywordDataType? TypeField2 { get; private set; }

                private byte? IndexOfEnum { get; set; }

                protected ITaxDataFieldFormatter FieldFormatter { get; private set; }

                public BinaryRecordBuilder SetEnumValue(int? e)
                {
                        // The enum value is written as text into whichever field the constructor
                        // chose, and is formatted with that field's type.
                        if (e != null && IndexOfEnum.HasValue) { AddValue(IndexOfEnum.Value, Conversion.ConvertToString(e.Value)); }
                        return this;
                }

                public BinaryRecordBuilder AddValue(byte id, string value)
                {
                        // Ids other than 0, 1 and 2 are ignored. Blank or whitespace values set
                        // the field to null rather than being formatted.
                        switch (id)
                        {
                                case 1:
                                        _Built.Field1 = string.IsNullOrWhiteSpace(value) ? null : FieldFormatter.Format(value, TypeField1);
                                        break;
                                case 2:
                                        _Built.Field2 = TypeField2 == null || string.IsNullOrWhiteSpace(value) ? null : FieldFormatter.Format(value, TypeField2.Value);
                                        break;
                                case 0:
                                        _Built.OtherText = string.IsNullOrWhiteSpace(value) ? null : value;
                                        break;
                        }
                        return this;
                }

                public BinaryRecordBuilder SetValue(byte id, object value) { return AddValue(id, Conversion.ConvertToString(value)); }

                public BinaryRecordBuilder AddRawValues(string values)
                {
                        if (!string.IsNullOrWhiteSpace(values))
                        {
                                // Without a Field2 type the whole string, spaces included, goes to
                                // Field1.
                                if (TypeField2 == null) { AddValue(1, values); }
                                else
                                {
                                        // Splits at the first space only: "12 34 56" gives Field1
                                        // "12" and Field2 "34 56", and a single token leaves
                                        // Field2 null.
                                        var split = values.Split(new[] { ' ' }, 2);
                                        AddValue(1, split[0]);
                                        AddValue(2, split.Length > 1 ? split[1] : null);
                                }
                        }
                        return this;
                }

                public BinaryRecordBuilder SetNote(string note)
                {
                        _Built.Note = string.IsNullOrWhiteSpace(note) ? null : note;
                        return this;
                }

                public IBinaryRecord Build()
                {
                        // A Field2 value needs a Field1 placeholder: with Field1 null and Field2
                        // "5", the record becomes "0", "5". The returned object is the builder's
                        // own instance, so later setter calls still change it.
                        if (_Built.Field1 == null && !string.IsNullOrEmpty(_Built.Field2)) { _Built.Field1 = "0"; }
                        return _Built;
                }

                private readonly BinaryRecord _Built = new BinaryRecord();

                [DebuggerDisplay("{_DebuggerDisplay,nq}")]
                protected class BinaryRecord : IBinaryRecord
                {
                        public string Field1 { get; set; }

                        public string Field2 { get; set; }

                        public int ID { get; set; }

                        public string Note { get; set; }

                        public string OtherText { get; set; }

                        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                        private string _DebuggerDisplay => $"{ID} '{Field1}' '{Field2}' '{OtherText}'";
                }
        }
}

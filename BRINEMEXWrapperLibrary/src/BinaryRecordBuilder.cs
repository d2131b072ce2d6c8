/*
 * Builds one IBinaryRecord for a keyword ID by routing incoming values into field 1, field 2 or
 * the other text. Each field is formatted with the keyword's data types, looked up from a keyword
 * dictionary. Callers construct it, feed values through SetEnumValue, AddValues, AddValue or
 * AddRawValues in any order, then call GetRecord. Every call writes into the same record, so a
 * later value for a field replaces an earlier one. GetRecord returns that live record, and later
 * calls keep changing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords.Binary;
using BRINEMEX.Portable.Data;

namespace BRINEMEXWrapperLibrary
{
    public class BinaryRecordBuilder
    {
        internal const char SEP_SPACE = ' ';

        private readonly BinaryRecord _Built = new BinaryRecord();

        /// <summary>
        /// Defaults the first field to character data, which stays in effect when the dictionary
        /// has no entry for the ID; TypeField2 then stays null and second-field values are dropped.
        /// </summary>
        private BinaryRecordBuilder()
        {
            this.TypeField1 = KeywordDataType.Character;
        }

        public BinaryRecordBuilder(IKeywordDictionary dictionary, ITaxDataFieldFormatter formatter, int keywordID)
            : this()
        {
            if (dictionary == null || formatter == null)
            {
                throw new ArgumentNullException();
            }

            this._Built.ID = keywordID;
            var keyword = dictionary.GetKeyword(keywordID);
            if (keyword != null)
            {
                this.TypeField1 = keyword.TypeField1;
                this.TypeField2 = keyword.TypeField2;
            }

            this.FieldFormatter = formatter;
        }

        /// <summary>
        /// Bypasses the dictionary and formatter, so the strings are stored exactly as given.
        /// </summary>
        public static IBinaryRecord CreateSimple(int id, string field1, string field2 = null, string other = null, string note = null)
        {
            return new BinaryRecord()
            {
                ID = id,
                Field1 = field1,
                Field2 = field2,
                OtherText = other,
                Note = note,
            };
        }

        protected ITaxDataFieldFormatter FieldFormatter { get; private set; }

        public int ID => this._Built.ID;

        public KeywordDataType TypeField1 { get; private set; }

        public KeywordDataType? TypeField2 { get; private set; }

        /// <summary>
        /// Writes the enum number into the first field whose type is a numeric enum, checking field
        /// 1 before field 2; a null argument, or a keyword with no numeric enum field, leaves the
        /// record unchanged.
        /// </summary>
        public BinaryRecordBuilder SetEnumValue(int? e)
        {
            if (e.HasValue)
            {
                var numericTypes = new[] { KeywordDataType.EnumNumericLong, KeywordDataType.EnumNumericShort };
                if (numericTypes.Contains(this.TypeField1))
                {
                    this.AddValue(1, e.Value.ToString());
                }
                else if (this.TypeField2.HasValue)
                {
                    if (numericTypes.Contains(this.TypeField2.Value))
                    {
                        this.AddValue(2, e.Value.ToString());
                    }
                }
            }

            return this;
        }

        /// <summary>
        /// Picks values by ID: 1 for field 1, 2 for field 2 and 0 for the other text; only the
        /// first value with each ID is used.
        /// </summary>
        public virtual BinaryRecordBuilder AddValues(IEnumerable<xVal> values)
        {
            if (values != null && values.Any())
            {
                var big = values.FirstOrDefault(x => x.ID == 1);
                var small = values.FirstOrDefault(x => x.ID == 2);
                var other = values.FirstOrDefault(x => x.ID == 0);

                // This gives highest precedence the version of xVal that has
                // the type boolean.
                if (big != null && small != null)
                {
                    // Example: ID 1 is a decimal "12.5" and ID 2 is a Bool that converts to true,
                    // so the Bool is chosen, the decimal is added and the other text is skipped; a
                    // Bool that converts to false adds nothing at all.
                    var first = new[] { big, small }
                        .FirstOrDefault(x => x.Type == ValType.Bool);
                    if (first != null)
                    {
                        if (first.Value.ConvertToBooleanSafe())
                        {
                            this.AddValue(first.ID == 2 ? big : small);
                        }

                        return this;
                    }
                }

                this.AddValue(big);
                this.AddValue(small);
                this.AddValue(other);
            }

            return this;
        }

        /// <summary>
        /// Records with IDs 705 and 12302 swap value IDs 1 and 2, and ID 13368 picks the field by
        /// value type; in those cases any other value is dropped. ID 13529 first sets the enum from
        /// an empty-typed value and then stores the value normally, as every other record ID does.
        /// </summary>
        public virtual BinaryRecordBuilder AddValue(xVal value)
        {
            if (value != null && value.Value != null)
            {
                switch (this._Built.ID)
                {
                    case 705:
                    case 12302:
                        switch (value.ID)
                        {
                            case 1:
                                this.AddValue(2, value.Value);
                                break;
                            case 2:
                                this.AddValue(1, value.Value);
                                break;
                        }

                        return this;
                    case 13368:
                        switch (value.Type)
                        {
                            case ValType.Int:
                                this.AddValue(1, value.Value);
                                break;
                            case ValType.Dec:
                                this.AddValue(2, value.Value);
                                break;
                        }

                        return this;
                    case 13529:
                        if (value.Type == ValType.Empty)
                        {
                            var e = value.Value.ConvertToInteger();
                            this.SetEnumValue(e);
                        }

                        break;
                }

                this.AddValue(value.ID, value.Value);
            }

            return this;
        }

        /// <summary>
        /// Null values and IDs other than 0, 1 and 2 are ignored; field values go through the
        /// formatter with that field's type, while the other text is stored raw.
        /// </summary>
        public BinaryRecordBuilder AddValue(byte id, string value)
        {
            if (value != null)
            {
                switch (id)
                {
                    case 1:
                        this._Built.Field1 = this.FieldFormatter.Format(value, this.TypeField1);
                        break;

                    case 2:
                        if (this.TypeField2.HasValue)
                        {
                            this._Built.Field2 = this.FieldFormatter.Format(value, this.TypeField2.Value);
                        }

                        break;

                    case 0:
                        this._Built.OtherText = value;
                        break;
                }
            }

            return this;
        }

        /// <summary>
        /// For a two-field keyword the text splits at the first space only, so "12 345 67" gives
        /// field 1 "12" and field 2 "345 67"; a one-field keyword keeps the whole string in field
        /// 1.
        /// </summary>
        public BinaryRecordBuilder AddRawValues(string values)
        {
            if (!string.IsNullOrWhiteSpace(values))
            {
                if (this.TypeField2.HasValue)
                {
                    var pieces = values.Split(new[] { SEP_SPACE }, 2);
                    this.AddValue(1, pieces[0]);
                    this.AddValue(2, pieces.Length > 1 ? pieces[1] : null);
                }
                else
                {
                    this.AddValue(1, values);
                }
            }

            return this;
        }

        /// <summary>
        /// The "0" fill happens only when this runs, so a field 2 added after an earlier GetRecord
        /// call does not get it.
        /// </summary>
        public IBinaryRecord GetRecord()
        {
            // This handles the typical case where the "special" keyword is formatted as (x)  123,
            // or in other words, field1==0 and field2==123.
            if (this._Built.Field1 == null && !string.IsNullOrEmpty(this._Built.Field2))
            {
                this._Built.Field1 = "0";
            }

            return this._Built;
        }
    }
}

/*
 * Builds one keyword record from an ID, two value fields, other text and a note, set through
 * chained setters, and then acts as the built record itself. Each value passes through the
 * factory's ConvertToString, keyed on the current ID and field number, so the ID chosen first
 * decides how later values are formatted. Build asks the factory for the keyword's field types to
 * decide whether the record survives as this instance or becomes null, while the reserved framing
 * IDs skip that check.
 */
#region Using Directives

using System;
using System.Diagnostics;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Utilities;

#endregion

namespace BRINEMEX.Keywords.Binary
{
        /// <summary>
        /// Builder that acts as its own record, so Build returns this instance and later changes
        /// also alter returned records.
        /// </summary>
        [DebuggerDisplay("{_DebuggerDisplay,nq}")]
        public class BinaryRecordBuilderEx : IBinaryRecordBuilder, IBinaryRecord
        {
                /// <summary>
                /// The factory is kept for field-type lookups and value conversion; ID starts at 0,
                /// so Build yields null until SetID supplies a positive value.
                /// </summary>
                internal BinaryRecordBuilderEx(IBinaryRecordFactory factory)
                {
                        Factory = factory;
                }

                protected IBinaryRecordFactory Factory { get; private set; }

                public int ID { get; private set; }

                public string Field1 { get; private set; }

                public string Field2 { get; private set; }

                public string OtherText { get; private set; }

                public string Note { get; private set; }

                public IBinaryRecord Build()
                {
                        if (ID > 0)
                        {
                                switch (ID)
                                {
                                        case ReservedKeywordID.SUB_GROUP_HEADER:
                                        case ReservedKeywordID.SUB_GROUP_SENTINEL:
                                        case ReservedKeywordID.GROUP_HEADER:
                                        case ReservedKeywordID.GROUP_SENTINEL:
                                                // Framing records need no value and are always kept.
                                                return this;

                                        default:
                                                // Both types come from the keyword dictionary
                                                // through the factory, and an ID it does not know
                                                // gives null for both. For example, a Number/EnumAmt
                                                // keyword with only field 2 set builds with Field1
                                                // "0", while a keyword whose first field is not
                                                // Number returns null in the same case.
                                                KeywordDataType? field1 = Factory.GetFieldType(ID, 1);
                                                KeywordDataType? field2 = Factory.GetFieldType(ID, 2);
                                                // A numeric first field paired with an EnumAmt
                                                // second field gets "0" so that the enum value is
                                                // kept.
                                                if (field2 != null && field2.Value == KeywordDataType.EnumAmt && Field1 == null && field1.Value == KeywordDataType.Number) { Field1 = "0"; }
                                                // Otherwise a record without Field1 is dropped,
                                                // returning null.
                                                if (Field1 != null) { return this; }
                                                break;
                                }
                        }
                        return null;
                }

                public IBinaryRecordBuilder SetID(int id)
                {
                        // Zero or negative IDs are ignored, leaving the earlier ID; a builder that
                        // never gets a positive ID builds to null.
                        if (id > 0) { ID = id; }
                        return this;
                }

                /// <summary>
                /// Field IDs other than 0, 1 and 2 are ignored silently. With the factory in this
                /// document, null data converts to null, so passing null clears a field that was
                /// set earlier.
                /// </summary>
                public IBinaryRecordBuilder SetField(byte id, object data)
                {
                        switch (id)
                        {
                                case 1:
                                        // Formatting depends on ID, so SetID must come before
                                        // SetField.
                                        Field1 = Factory.ConvertToString(ID, 1, data);
                                        break;
                                case 2:
                                        Field2 = Factory.ConvertToString(ID, 2, data);
                                        break;
                                // Field 0 fills OtherText through the general converter, so the
                                // factory's per-keyword formatting is not applied to it.
                                case 0:
                                        SetOther(Conversion.ConvertToString(data));
                                        break;
                        }
                        return this;
                }

                /// <summary>
                /// The callback runs at once, not at Build time; a null callback passes null data
                /// on, which clears the field as described for SetField.
                /// </summary>
                public IBinaryRecordBuilder SetField(byte id, Func<object> getData)
                {
                        object data = getData?.Invoke();
                        return SetField(id, data);
                }

                public IBinaryRecordBuilder SetOther(string other)
                {
                        OtherText = other;
                        return this;
                }

                /// <summary>
                /// A null delegate sets OtherText to null, clearing any earlier value; SetNote's
                /// delegate overload behaves the same way.
                /// </summary>
                public IBinaryRecordBuilder SetOther(Func<string> getOther)
                {
                        string other = getOther != null ? getOther() : null;
                        return SetOther(other);
                }

                public IBinaryRecordBuilder SetNote(string note)
                {
                        Note = note;
                        return this;
                }

                public IBinaryRecordBuilder SetNote(Func<string> getNote)
                {
                        string note = getNote != null ? getNote() : null;
                        return SetNote(note);
                }

                /// <summary>
                /// Only the ID and both fields are shown; OtherText and Note are left out.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private string _DebuggerDisplay => $"{ID} '{Field1}' '{Field2}'";
        }
}

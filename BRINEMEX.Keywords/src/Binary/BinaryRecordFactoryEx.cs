/*
 * Creates record builders, single records and group builders that share one keyword dictionary and
 * one optional field formatter. It also converts values to field text according to the keyword's
 * field type. Group builders started here keep a reference to the factory and call back into it
 * for their framing records and keyword builders.
 */
#region Using Directives


using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Utilities;

#endregion

namespace BRINEMEX.Keywords.Binary
{
        public class BinaryRecordFactoryEx : IBinaryRecordFactory
        {
                public BinaryRecordFactoryEx(IKeywordDictionary dictionary, ITaxDataFieldFormatter formatter = null)
                {
                        KeywordDictionary = dictionary;
                        FieldFormatter = formatter;
                }

                public IKeywordDictionary KeywordDictionary { get; private set; }

                public ITaxDataFieldFormatter FieldFormatter { get; private set; }

                public IBinaryGroupBuilder StartGroup(int groupID) { return new BinaryGroupBuilderEx(this, groupID); }

                #region ~~~~~ CREATORS ~~~~~

                public IBinaryRecord BuildRecord(int id, object field1, object field2 = null, string other = null, string note = null)
                {
                        var builder = GetRecordBuilder(id);
                        builder.SetID(id).SetField(1, field1).SetField(2, field2).SetOther(other).SetNote(note);
                        return builder.Build();
                }

                public IBinaryRecord BuildAltJRecord(int id, object value)
                {
                        IBinaryRecord result = null;
                        // The id is narrowed to a byte before the jurisdiction lookup. An id that
                        // maps to no jurisdiction yields null rather than a record.
                        if (DataUtility.TryAltIntToEnum((byte)id, out TaxJurisdiction jurisdiction))
                        {
                                int val = KeywordDictionary.FromJurisdiction(jurisdiction);
                                // The record's keyword ID is JURISDICTION_START offset by the
                                // dictionary's number for the jurisdiction, and the value becomes
                                // Field1.
                                result = BuildRecord(ReservedKeywordID.JURISDICTION_START + val, value);
                        }
                        return result;
                }

                public string ConvertToString(int keywordID, byte fieldID, object data)
                {
                        string result = null;
                        if (data != null)
                        {
                                // Keyword IDs 9000 through 9999 skip the dictionary and the
                                // formatter and get the plain conversion.
                                if (9000 <= keywordID && keywordID <= 9999) { result = Conversion.ConvertToString(data); }
                                else
                                {
                                        KeywordDataType? fieldType = GetFieldType(keywordID, fieldID);
                                        // Outside that range, a keyword or field the dictionary
                                        // does not type produces null, even for non-null data. The
                                        // formatter is applied only when one was supplied.
                                        if (fieldType.HasValue)
                                        {
                                                result = Conversion.ConvertToString(data);
                                                if (FieldFormatter != null) { result = FieldFormatter.Format(result, fieldType.Value); }
                                        }
                                }
                        }
                        return result;
                }

                public IBinaryRecordBuilder GetRecordBuilder(int id) { return new BinaryRecordBuilderEx(this).SetID(id); }

                #endregion

                #region ~~~~~ HELPERS ~~~~~

                public KeywordDataType? GetFieldType(int keywordID, byte fieldID)
                {
                        // This requires a non-null dictionary. Field ids other than 1 and 2, and
                        // unknown keywords, give null.
                        IKeywordDefinition keyword = KeywordDictionary.GetKeyword(keywordID);
                        if (keyword != null)
                                switch (fieldID)
                                {
                                        case 1: return keyword.TypeField1;
                                        case 2: return keyword.TypeField2;
                                }
                        return null;
                }

        #endregion
        }
}

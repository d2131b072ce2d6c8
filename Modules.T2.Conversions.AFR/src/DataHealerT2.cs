/*
 * Heals imported T2 AFR data in two ways. A JsonHealer subclass rewrites named JSON properties as
 * they are visited: it splits combined province/state and postal/zip fields into sibling
 * properties, maps a flag and CR/DR text to fixed codes, offsets the balance type and drops an
 * assessed year-end that is not a date. Two static heals tagged for T2 2017 turn textual
 * jurisdiction or state text in Field1 into enum option values. Those values come from the English
 * keyword dictionary that KeywordDictionaryStore returns for the context. Each heal returns a list
 * that stands in for the incoming record.
 */
using Modules.T2.Conversions.AFR.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.IO;
using BRINEMEX.Keywords.Binary;

namespace Modules.T2.Conversions.AFR
{
    internal class DataHealerT2
    {
        internal class AFRFieldsHealer : JsonHealer
        {
            protected override void VisitProperty(JProperty prop, IImportContext context)
            {
                // XHEAD_OFF_PROVSTATECODE
                // XMAIL_PROVSTATECODE
                // XLOCATION_CORP_PROVSTATECODE
                // XLOCATION_PROVSTATECODE 
                // XHEAD_OFF_POSTZIPCODE
                // XMAIL_POSTZIPCODE
                // XLOCATION_CORP_POSTZIPCODE
                // XLOCATION_POSTZIPCODE 
                string val = prop?.Value?.ToString();
                string name = prop.Name;
                // Each listed case rewrites or splits its property itself and is not passed to
                // base.VisitProperty; all other names fall to the base healer.
                switch (name)
                {
                    // Combined fields are not removed: their value is copied into a new or
                    // replaced sibling property and the original stays on the parent object.
                    case "XHEAD_OFF_PROVSTATECODE":
                        SplitProvStateCode(prop, "XHEAD_OFF_PROV", "XHEAD_OFF_STATE", context);
                        break;
                    case "XMAIL_PROVSTATECODE":
                        SplitProvStateCode(prop, "XMAIL_PROV", "XMAIL_STATE", context);
                        break;
                    case "XLOCATION_PROVSTATECODE":
                        SplitProvStateCode(prop, "XLOCATION_PROV", "XLOCATION_STATE", context);
                        break;
                    case "XHEAD_OFF_POSTZIPCODE":
                        SplitPostZipCode(prop, "XHEAD_OFF_POSTCODE", "XHEAD_OFF_ZIPCODE", context);
                        break;
                    case "XMAIL_POSTZIPCODE":
                        SplitPostZipCode(prop, "XMAIL_POSTCODE", "XMAIL_ZIPCODE", context);
                        break;
                    case "XLOCATION_POSTZIPCODE":
                        SplitPostZipCode(prop, "XLOCATION_POSTCODE", "XLOCATION_ZIPCODE", context);
                        break;
                    case "XMAIL_OFF_RMI":
                        {
                            // The flag becomes code 27 when ConvertToBooleanSafe gives true and 28
                            // otherwise, replacing the text value in place.
                            bool rmi = val.ConvertToBooleanSafe();
                            // 27, 28
                            prop.Value = rmi ? (JToken)27 : 28;
                            break;
                        }
                    case "ACCTBAL_INTERIM_CRDR":
                    case "ACCTBAL_COLLECTIBLE_CRDR":
                        // DB: CR    DR
                        // UF: 26    25 
                        prop.Value = val == "CR" ? (JToken)26 : 25;
                        break;
                    case "ACCTBAL_TYPE":
                        {
                            int? racfAcctBalType = val.ConvertToInteger();
                            // The parsed integer is shifted by 20, so "3" becomes 23. If the text
                            // does not convert, the nullable sum stays null.
                            prop.Value = (JToken)(racfAcctBalType + 20);
                            break;
                        }
                    case "ACCTBAL_ASSESSED_YE":
                    {
                        DateTime? date = val.ConvertToDateNull();
                        // A value that converts to a date is kept unchanged; anything else,
                        // including empty text, removes the property from its parent.
                        if (date.HasValue)
                            break;
                        prop.Remove();
                        break;
                    }
                    default:
                        base.VisitProperty(prop, context);
                        break;
                }
            }

            private static void SplitProvStateCode(JProperty prop, string provProp, string stateProp, IImportContext context)
            {
                string val = prop?.Value?.ToString();
                if (val == null)
                    return;

                TaxJurisdiction prov;
                // This Enum.TryParse is case-sensitive and also accepts numeric text. A value
                // naming a TaxJurisdiction member, or a number, goes to the province property, and
                // any other text goes to the state property.
                if (Enum.TryParse(val, out prov))
                    prop.Parent[provProp] = prop.Value;
                else
                    prop.Parent[stateProp] = prop.Value;
            }
            private static void SplitPostZipCode(JProperty prop, string postProp, string zipProp, IImportContext context)
            {
                string val = prop?.Value?.ToString();
                if (string.IsNullOrEmpty(val))
                    return;

                // Only the first character decides: "K1A 0B1" goes to the postal-code property and
                // "90210" to the ZIP property. Empty or null values are skipped.
                if (char.IsLetter(val[0]))
                    prop.Parent[postProp] = prop.Value;
                else
                    prop.Parent[zipProp] = prop.Value;
            }
        }
        [KeywordHealSpec(T2VRDef.Province, TaxTypeEnum.T2, 2017, Description = "Convert jur to enum")]
        public static IEnumerable<IBinaryRecord> ConvertJurisdictionToE1(IBinaryRecord record, IImportContext context)
        {
            var output = new List<IBinaryRecord>();
            // Records whose Field1 is null or all digits are treated as already converted and are
            // returned unchanged.
            Func<bool> condition = () => record != null && record.Field1?.Any(c => !char.IsDigit(c)) == true;
            // DataHealer.VerifySpec receives this method's own metadata with the record and
            // context. When it or the precondition fails, the record passes through unchanged.
            if (DataHealer.CheckPreCondition(condition) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), record, context))
            {
                var dictionary = KeywordDictionaryStore.GetDictionary(context);
                var enumSet = dictionary.GetEnumSet(1);
                // Jurisdictions map into enum set 1. When no option matches, nothing is added and
                // the record is dropped from the output.
                ushort? enumValue = GetJurisdictionEnum(record.Field1, dictionary, enumSet);
                if (enumValue.HasValue)
                    output.Add(BinaryRecordFactory.BuildRecord(record.ID, enumValue.ConvertToString(), record.Field2, record.OtherText, record.Note));
            }
            else
            {
                output.Add(record);
            }
            return output;
        }

        private static ushort? GetJurisdictionEnum(string data, IKeywordDictionary keywordDictionary, IEnumSetDefinition enumSetDefinition)
        {
            ushort? enumValue = null;
            TaxJurisdiction foundJur;

            // The text is parsed ignoring case. Options are then checked in order, and the first
            // whose jurisdiction equals the parsed one wins.
            if (!string.IsNullOrWhiteSpace(data) && Enum.TryParse(data, true, out foundJur))
            {
                foreach (var option in enumSetDefinition.EnumSetOptions)
                {
                    if (!enumValue.HasValue)
                    {
                        // An option for which GetJurisdiction throws is skipped rather than ending
                        // the search.
                        try
                        {
                            var jur = keywordDictionary.GetJurisdiction(option.Value);
                            if (jur == foundJur)
                                enumValue = option.Value;
                        }
                        catch
                        {
                        }
                    }
                }
            }

            if (enumSetDefinition != null && !string.IsNullOrEmpty(data) && !enumValue.HasValue)
            {
                // As a fallback, digit-only text is taken as the option value itself, so "12"
                // gives 12. A conversion error leaves the result null.
                if (data.All(c => char.IsDigit(c)))
                {
                    try
                    {
                        enumValue = data.ConvertToUShort();
                    }
                    catch { }
                }
            }

            return enumValue;
        }

        [KeywordHealSpec(T2VRDef.State, TaxTypeEnum.T2, 2017, Description = "Convert state to enum")]
        public static IEnumerable<IBinaryRecord> ConvertStateToE192(IBinaryRecord record, IImportContext context)
        {
            var output = new List<IBinaryRecord>();
            Func<bool> condition = () => record != null && record.Field1?.Any(c => !char.IsDigit(c)) == true;

            // Same pass-through rule as the jurisdiction heal: a null or all-digit Field1, or a
            // failed spec check, returns the record unchanged.
            if (DataHealer.CheckPreCondition(condition) && DataHealer.VerifySpec(MethodBase.GetCurrentMethod(), record, context))
            {
                var dictionary = KeywordDictionaryStore.GetDictionary(context);
                // States use enum set 192; an unmatched state produces an empty result.
                var enumSet = dictionary.GetEnumSet(192);
                ushort? enumValue = GetStateEnum(record.Field1, enumSet);
                if (enumValue.HasValue)
                    output.Add(BinaryRecordFactory.BuildRecord(record.ID, enumValue.ConvertToString(), record.Field2, record.OtherText, record.Note));
            }
            else
            {
                output.Add(record);
            }
            return output;
        }

        private static ushort? GetStateEnum(string data, IEnumSetDefinition enumSetDefinition)
        {
            ushort? enumValue = null;
            if (!string.IsNullOrWhiteSpace(data) && enumSetDefinition != null && enumSetDefinition.EnumSetOptions.Any())
            {
                var option = enumSetDefinition.EnumSetOptions.FirstOrDefault(o =>
                {
                    // An option matches when its text starts with two capital letters and
                    // whitespace, and those letters equal data exactly. So "NY New York" matches
                    // "NY" but not "ny", and the first such option is used.
                    var m = System.Text.RegularExpressions.Regex.Match(o.Text, @"^([A-Z][A-Z])\s");
                    return m.Success && string.Equals(data, m.Groups[1]?.Value);
                });
                enumValue = option?.Value;
            }

            return enumValue;
        }
    }
}

/*
 * Fills and reads a ConversionContext keyed store: the tax type and year, a language setting, and
 * free-form parameters parsed from an XML fragment, plus typed reads back out. The setters return
 * the same context for chaining and do nothing when it is null. AddXmlParams reads the "TaxType"
 * entry while handling a Prov element, so that entry should be set first.
 */
using System;
using System.Xml.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Conversions;

namespace BRINEMEXWrapperLibrary.Extensions
{
    public static class ConversionContextExtensions
    {
        public static ConversionContext Setup(byte mode, Int16 year)
        {
            return SetTaxContext(new ConversionContext(), mode, year);
        }
        public static ConversionContext SetLanguage(this ConversionContext context, byte chLang)
        {
            LanguageEnum? lang = null;
            if (context != null)
            {
                // Bytes equal to the English or French enum values map directly. Any other byte is
                // read as a character: 'f' or 'F' gives French, and everything else, such as 'E',
                // falls back to English. The enum name is stored as a string.
                if (chLang == (byte)LanguageEnum.English)
                { lang = LanguageEnum.English; }
                else if (chLang == (byte)LanguageEnum.French)
                { lang = LanguageEnum.French; }
                else
                {
                    switch (Convert.ToChar(chLang))
                    {
                        case 'f':
                        case 'F':
                            lang = LanguageEnum.French;
                            break;
                    }
                }
                context["Language"] = $"{lang ?? LanguageEnum.English}";
            }
            return context;
        }
        public static TaxTypeEnum GetTaxType(this ConversionContext context)
        {
            // The stored value must be a boxed TaxTypeEnum; if the entry is missing or has another
            // type, the cast throws.
            return (TaxTypeEnum)context["TaxType"];
        }
        public static ConversionContext SetTaxContext(this ConversionContext context, byte mode, Int16 year)
        {
            if (context != null)
            {
                // The mode byte is cast without a range check, and the year is stored as Int16.
                context[IConversionContextKeys.TaxType] = (TaxTypeEnum)mode;
                context[IConversionContextKeys.TaxYear] = year;
            }
            return context;
        }

        public static ConversionContext AddXmlParams(this ConversionContext context, string xmlParams)
        {
            //<Prov>5</Prov><Language>E</Language><HispanicStateCode>NS</HispanicStateCode><WindowsNumber>46</WindowsNumber>
            if (context != null && !string.IsNullOrEmpty(xmlParams))
            {
                try
                {
                    // The string must parse as one root element, and each child's local name
                    // becomes a key. A parse error, or an exception on any element, silently ends
                    // processing and keeps the entries already written.
                    var xParams = XElement.Parse(xmlParams);
                    foreach (var xparam in xParams.Elements())
                    {
                        var key = xparam.Name.LocalName;
                        switch (key)
                        {
                            case "prov":
                            case "Prov":
                                // Example for <Prov>5</Prov>: the key gets the integer 5 (0 if the
                                // text is not numeric). For T1, the jurisdiction for 5 goes to
                                // provResidence; for other types it goes to Province, and the key
                                // is overwritten with the text "5". A failed lookup stores an
                                // empty string.
                                context[key] = Conversion.ConvertToInteger(xparam.Value) ?? 0;
                                var value = TaxJurisdictionFromEnum(context, xparam.Value);
                                if (GetTaxType(context) == TaxTypeEnum.T1)
                                { context["provResidence"] = $"{value}"; }
                                else
                                {
                                    context["Province"] = $"{value}";
                                    context[key] = xparam.Value;
                                }
                                break;
                            default:
                                context[key] = xparam.Value;
                                break;
                        }
                    }
                }
                catch (Exception) {}
            }

            return context;
        }

        private static TaxJurisdiction? TaxJurisdictionFromEnum(IConversionContext context, string e)
        {
            TaxJurisdiction? result = null;
            if (!string.IsNullOrEmpty(e) && Int32.TryParse(e, out Int32 value))
            {
                try
                {
                    var keywordDictionary = BRINEMEX.IO.ConversionCore.GetKeywordDictionary(context);
                    result = keywordDictionary.GetJurisdiction(value);
                }
                catch (Exception) { }
            }
            return result;
        }

        /// <summary>
        /// Matches by exact runtime type with no conversion, so a year stored as Int16 is not
        /// returned by TryGetValue&lt;int&gt;. A null value also fails.
        /// </summary>
        public static bool TryGetValue<TValue>(this IConversionContext context, String key, out TValue result)
        {
            result = default(TValue);
            if(context != null && !string.IsNullOrEmpty(key))
            {
                var contextValue = context[key];
                if(contextValue is TValue)
                {
                    result = (TValue)contextValue;
                    return true;
                }
            }
            return false;
        }
    }
}

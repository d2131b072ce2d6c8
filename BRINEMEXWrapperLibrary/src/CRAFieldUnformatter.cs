/*
 * Converts field text into the record's expected forms. Year-first dates become day-first text,
 * MaspId amounts lose their grouping and gain a two-digit fraction, and character text is passed
 * through the legacy encoding. Every other type, and FormatBack, goes to a RetroTaxFieldFormatter.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords.Binary;

namespace BRINEMEXWrapperLibrary
{
    internal class CRAFieldUnformatter : ITaxDataFieldFormatter
    {
        private static readonly Encoding _DTEncoding = BinaryHelper.LegacyEncoding;

        public string Format(string value, KeywordDataType type)
        {
            var formatted = value;
            // Null or empty input, and input that no case changes, is returned as given.
            if (!string.IsNullOrEmpty(value))
            {
                switch (type)
                {
                    case KeywordDataType.MonthDayEightDigit:

                        // The pattern needs four digits, a separator, two digits, a separator and
                        // two digits, and DateTime.TryParse must also accept the text; a
                        // yyyy-MM-dd shaped value then becomes dd-MM-yyyy.
                        if (Regex.IsMatch(value, @"^\d{4}[^\d]\d{2}[^\d]\d{2}$") && DateTime.TryParse(value, out var t0))
                        {
                            formatted = t0.ToString("dd-MM-yyyy");
                        }

                        break;
                    case KeywordDataType.YearMonthDayEightDigit:

                        if (Regex.IsMatch(value, @"^\d{4}[^\d]\d{2}[^\d]\d{2}$") && DateTime.TryParse(value, out var t1))
                        {
                            formatted = t1.ToString("dd-MM-yyyy");
                        }

                        break;

                    case KeywordDataType.YearMonthEightDigit:

                        if (Regex.IsMatch(value, @"^\d{4}[^\d]\d{2}[^\d]\d{2}$") && DateTime.TryParse(value, out var t2))
                        {
                            // The leading zeros are not date specifiers, so they are copied
                            // literally and the day always prints as 00.
                            formatted = t2.ToString("00-MM-yyyy");
                        }

                        break;


                    case KeywordDataType.MaspId:
                        if (value == "*")
                        {
                            formatted = @"?";
                        }
                        else
                        {
                            // The innermost step turns a trailing two-digit comma fraction into a
                            // dot fraction, then three-digit comma and space groups are joined,
                            // then a single trailing decimal digit gets a 0; for example,
                            // "12,345.6" becomes "12345.60".
                            formatted = Regex.Replace(
                                    Regex.Replace(
                                        Regex.Replace(
                                            Regex.Replace(value, ",(\\d{2})$", ".$1"),
                                            ",(\\d{3})", "$1"
                                        ),
                                        "\\s(\\d{3})", "$1")
                                        , "\\.(?<cents>\\d)$", ".${cents}0");
                        }

                        break;
                    case KeywordDataType.Character:
                    case KeywordDataType.MaspCharacter:
                        // Round-tripping through the legacy encoding replaces any character it
                        // cannot represent according to that encoding's fallback.
                        string str = value.Replace('\u0092', '\'');
                        byte[] utfbyte = Encoding.UTF8.GetBytes(str);
                        byte[] msbyte = Encoding.Convert(Encoding.UTF8, _DTEncoding, utfbyte);
                        formatted = _DTEncoding.GetString(msbyte);

                        break;
                    default:

                        formatted = this._Default.Format(value, type);

                        break;
                }
            }
            return formatted;
        }

        public string FormatBack(string value, KeywordDataType type)
        {
            return this._Default.FormatBack(value, type);
        }

        private ITaxDataFieldFormatter _Default { get; } = new RetroTaxFieldFormatter();
    }
}

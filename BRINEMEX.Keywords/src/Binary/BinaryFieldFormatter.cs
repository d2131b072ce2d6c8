/*
 * Converts field text between the binary record's display forms and a normalized form, per
 * KeywordDataType. Format turns day-first dates, days and periods into year-first dashed strings,
 * strips separators from telephone numbers and cuts enumeration text. FormatBack turns those
 * normalized strings back into display form. In Format, null, a type with no case, or a Date, Day,
 * Period or telephone value of the wrong shape comes back unchanged.
 */
using System;
using System.Text.RegularExpressions;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Extensions;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.Binary
{
    internal class BinaryFieldFormatter : ITaxDataFieldFormatter
    {
        protected const char PAD_ZERO = '0';

        public string Format(string value, KeywordDataType type)
        {
            // retval starts as the untrimmed input, so a value that matches no pattern keeps its
            // surrounding whitespace; only converted results come from the trimmed text.
            var retval = value;

            if (value != null)
            {
                value = value.Trim();

                switch (type)
                {
                    case KeywordDataType.Date:
                        // Day-first to year-first, e.g. "05-03-2021" becomes "2021-03-05".
                        if (value.Length == 10 && Regex.IsMatch(value, @"^\d{2}-\d{2}-\d{4}$"))
                            retval = string.Format("{2}-{1}-{0}", value.Substring(0, 2).PadLeft(2, PAD_ZERO), value.Substring(3, 2).PadLeft(2, PAD_ZERO), value.Substring(6, 4).PadLeft(4, PAD_ZERO));
                        break;

                    case KeywordDataType.Day:
                        // Accepts "dd-MM" or "dd-MM-0000" and yields "0000-MM-dd"; e.g. "05-03"
                        // becomes "0000-03-05".
                        if ((value.Length == 5 && Regex.IsMatch(value, @"^\d{2}-\d{2}$")) || (value.Length == 10 && Regex.IsMatch(value, @"^\d{2}-\d{2}-0000$")))
                            retval = "0000-" + value.Substring(3, 2).PadLeft(2, PAD_ZERO) + "-" + value.Substring(0, 2).PadLeft(2, PAD_ZERO);
                        break;

                    case KeywordDataType.Period:
                        // "MM-yyyy" or "00-MM-yyyy" becomes "yyyy-MM-00"; e.g. "03-2021" and
                        // "00-03-2021" both become "2021-03-00".
                        if (value.Length == 7 && Regex.IsMatch(value, @"^\d{2}-\d{4}$"))
                            retval = value.Substring(3, 4) + "-" + value.Substring(0, 2).PadLeft(2, PAD_ZERO) + "-00";
                        else if (value.Length == 10 && Regex.IsMatch(value, @"^00-\d{2}-\d{4}$"))
                            retval = value.Substring(6, 4) + "-" + value.Substring(3, 2).PadLeft(2, PAD_ZERO) + "-00";
                        break;

                    case KeywordDataType.Enumeration:
                        // Keeps only the first enumLen characters, as counted by Span with the
                        // digit test; unlike the other cases this one applies with no shape check.
                        var enumLen = value.Span(x => Char.IsDigit(x));
                        retval = value.Substring(0, enumLen);
                        break;

                    case KeywordDataType.TelephonNo2:
                        // Drops the character at index 3, e.g. "123 456" becomes "123456".
                        if (value.Length == 7)
                            retval = String.Format("{0}{1}", value.Substring(0, 3), value.Substring(4, 3));
                        break;

                    case KeywordDataType.TelephonNo3:
                        // Drops the separators at indices 3 and 7, e.g. "123-456-789" becomes
                        // "123456789".
                        if (value.Length == 11)
                            retval = String.Format("{0}{1}{2}", value.Substring(0, 3), value.Substring(4, 3), value.Substring(8, 3));
                        break;

                    case KeywordDataType.TelephonNo5:
                        // Drops index 0, the two characters after the area code and the dash, e.g.
                        // "(123) 456-7890" becomes "1234567890".
                        if (value.Length == 14)
                            retval = String.Format("{0}{1}{2}", value.Substring(1, 3), value.Substring(6, 3), value.Substring(10, 4));
                        break;
                }
            }

            return retval;
        }

        public string FormatBack(string value, KeywordDataType type)
        {
            var retval = value;

            if (value != null)
            {
                // Unlike Format, the Date and telephone cases make no length check, so input shorter
                // than the expected form throws ArgumentOutOfRangeException.
                switch (type)
                {
                    case KeywordDataType.Date:
                        // Reverses Format's date, e.g. "2021-03-05" becomes "05-03-2021".
                        retval = String.Format("{2}-{1}-{0}", value.Substring(0, 4).PadLeft(4, PAD_ZERO), value.Substring(5, 2).PadLeft(2, PAD_ZERO), value.Substring(8, 2).PadLeft(2, PAD_ZERO));
                        break;

                    case KeywordDataType.Day:
                        // Reverses "0000-MM-dd" into "dd-MM", e.g. "0000-03-05" becomes "05-03".
                        if (value.Length == 10 && Regex.IsMatch(value, @"^0000-\d{2}-\d{2}$"))
                            retval = value.Substring(8, 2) + "-" + value.Substring(5, 2);
                        break;

                    case KeywordDataType.Period:
                        // Reverses "yyyy-MM-00" into "MM-yyyy", e.g. "2021-03-00" becomes "03-2021".
                        if (value.Length == 10 && Regex.IsMatch(value, @"^\d{4}-\d{2}-00$"))
                            retval = value.Substring(5, 2) + "-" + value.Substring(0, 4);
                        break;

                    case KeywordDataType.TelephonNo2:
                        // Reinserts the space after three digits, e.g. "123456" becomes "123 456".
                        retval = String.Format("{0} {1}", value.Substring(0, 3), value.Substring(3, 3));
                        break;

                    case KeywordDataType.TelephonNo3:
                        // Splits into three groups of three, e.g. "123456789" becomes
                        // "123-456-789".
                        retval = String.Format("{0}-{1}-{2}", value.Substring(0, 3), value.Substring(3, 3), value.Substring(6, 3));
                        break;

                    case KeywordDataType.TelephonNo5:
                        // Everything from index 6 onward forms the last group, e.g. "1234567890"
                        // becomes "(123) 456-7890".
                        retval = String.Format("({0}) {1}-{2}", value.Substring(0, 3), value.Substring(3, 3), value.Substring(6));
                        break;
                }
            }

            return retval;
        }

        public BinaryFieldFormatter()
        {
        }
    }
}

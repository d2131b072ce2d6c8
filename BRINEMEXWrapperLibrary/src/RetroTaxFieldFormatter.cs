/*
 * Turns raw field values into display form according to their keyword data type. Dates become
 * day-month-year, postal codes become two groups of three, SINs become three dashed groups of
 * three digits and telephone numbers become "(xxx) xxx-xxxx". A null value, and any other type,
 * pass through unchanged. The conversion only goes one way, because FormatBack always throws.
 */
using System;
using System.Text;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEXWrapperLibrary
{
    internal class RetroTaxFieldFormatter : ITaxDataFieldFormatter
    {
        protected const Char PAD_ZERO = '0';

        public string Format(string value, KeywordDataType type)
        {
            string formatted = value;

            if (value != null)
            {
                switch (type)
                {
                    case KeywordDataType.DateString:
                        DateTime dt;
                        // TryParse uses the current culture, and a date it can't read is returned
                        // exactly as given.
                        if (DateTime.TryParse(value, out dt))
                            formatted = dt.ToString("dd-MM-yyyy");
                        break;
                    case KeywordDataType.Postal:
                        // Spaces are taken out first, so "A1B2C3" and "A1B 2C3" both become
                        // "A1B 2C3". Fewer than six characters pass through unchanged; characters
                        // after the sixth are dropped, e.g. "A1B2C3X" becomes "A1B 2C3".
                        var postal = value.Replace(" ", String.Empty);
                        if (postal.Length >= 6)
                            formatted = String.Format("{0} {1}", postal.Substring(0, 3), postal.Substring(3, 3));
                        break;
                    case KeywordDataType.SIN:
                        {
                            int pos = 0;

                            char[] chars = value.ToCharArray();
                            StringBuilder sin = new StringBuilder();

                            // The first nine digits are kept, whatever separates them, so
                            // "123 456 789" yields "123-456-789".
                            for (int i = 0; i < chars.Length && pos < 9; i++)
                            {
                                if (Char.IsDigit(chars[i]))
                                {
                                    // A dash goes before the fourth and seventh digits. Fewer than
                                    // nine digits give a partial result, for example "12345"
                                    // becomes "123-45".
                                    if (pos == 3 || pos == 6)
                                    {
                                        sin.Append("-");
                                    }

                                    sin.Append(chars[i]);
                                    pos++;
                                }
                            }

                            // A value with no digits at all becomes an empty string, not the
                            // original text.
                            formatted = sin.ToString();
                        }
                        break;
                    case KeywordDataType.Telephone:
                        {
                            int pos = 0;

                            StringBuilder tele = new StringBuilder();

                            foreach (Char c in value.ToCharArray())
                            {
                                if (Char.IsDigit(c))
                                {
                                    // Tracing "613 555 1234": "(" goes before the first digit, ")
                                    // " before the fourth and "-" before the seventh, which gives
                                    // "(613) 555-1234".
                                    switch (pos)
                                    {
                                        case 0:
                                            tele.Append('(');
                                            break;
                                        case 3:
                                            tele.Append(") ");
                                            break;
                                        case 6:
                                            tele.Append("-");
                                            break;
                                        default:
                                            break;
                                    }

                                    tele.Append(c);
                                    pos++;
                                }
                                else if (pos >= 10)
                                {
                                    // Non-digits are dropped until ten digits have been seen, and
                                    // after that every character is kept. For example, "6135551234
                                    // x12" becomes "(613) 555-1234 x12", and any digits past the
                                    // tenth get no separator.
                                    tele.Append(c);
                                }
                            }
                            // Like the SIN case, a value without digits yields an empty string.
                            formatted = tele.ToString();
                        }
                        break;
                    default:
                        break;
                }
            }

            return formatted;
        }

        public string FormatBack(string value, KeywordDataType type)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Converts between the type enumerations used by the DDM layer and their compact text forms. It
 * maps ValType to and from a name or a single letter, InputType to and from a letter or its member
 * name, InputType and legacy KeywordDataType to the type they carry, a state byte to a
 * DDMEvaluationMode, and TocType to and from text. The private constant tables are shared, so a
 * ValType written by String or Char reads back through the matching ValueEnum overload. Several
 * conversions throw FormatException on input they cannot map; ValueEnumSafe returns null instead,
 * and a few known values throw NotImplementedException.
 */
using System;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.Infrastructure.Enums
{
    public static class EnumFormatter
    {
        /// <summary>
        /// Single-letter codes for ValType, written by Char and read by ValueEnum(char) and
        /// ValueEnumSafe; ValType.NA has no letter.
        /// </summary>
        private const char chrBoolean = 'B';
        private const char chrDateTime = 'D';
        private const char chrCurrency = 'C';
        private const char chrFloat = 'F';
        private const char chrInteger = 'I';
        private const char chrEnum = 'E';
        private const char chrString = 'S';
        private const char chrArray = 'A';

        /// <summary>
        /// Names written by String(ValType) and matched by ValueEnum(string), first exactly and
        /// then after case folding; each is the ValType member name.
        /// </summary>
        private const string strBoolean = "Boolean";
        private const string strDate = "Date";
        private const string strCurrency = "Currency";
        private const string strFloat = "Float";
        private const string strInteger = "Integer";
        private const string strEnum = "Enum";
        private const string strString = "String";
        private const string strArray = "Array";

        /// <summary>
        /// Input letters read only by InputEnum(char). They reuse letters from the ValType table
        /// with other meanings: 'A' is alphanumeric text here but Array there, and 'S' gives
        /// TextSin here but String there.
        /// </summary>
        private const char inpAlphanumeric = 'A';
        private const char inpBoolean = 'B';
        private const char inpCurrency = 'C';
        private const char inpDate = 'D';
        private const char inpEnum = 'E';
        private const char inpFloat = 'F';
        private const char inpPhone = 'G';
        private const char inpHugeEnum = 'H';
        private const char inpInteger = 'I';
        private const char inpPostcode = 'L';
        private const char inpMaskedText = 'M';
        private const char inpNumeric = 'N';
        private const char inpPercent = 'P';
        private const char inpMultilineText = 'Q';
        private const char inpRadiobuttons = 'R';
        private const char inpSIN = 'S';
        private const char inpCommand = 'T';
        private const char inpLabel = 'U';
        private const char inpNotes = 'W';
        private const char inpField = 'X';
        private const char inpYear = 'Y';
        private const char inpBinary = 'Z';

        /// <summary>
        /// Формат-метод, который переводит байт (состояние дерева DDM) в их дружественное представление.
        /// </summary>
        /// <param name="mode">Состояние дерева (system.state)</param>
        public static DDMEvaluationMode SwitchMode(byte mode)
        {
            // Loading is the fallback, so state 0 and any byte above 5 come back as Loading.
            DDMEvaluationMode reMode = DDMEvaluationMode.Loading;
            switch (mode)
            {
                // The state bytes are not the enum's own values. Byte 2 gives DataEntry (5) and
                // byte 3 gives PostCalc (8), whereas a raw cast of the byte would give Loading and
                // OnField.
                case 1: reMode = DDMEvaluationMode.Setup; break;
                case 2: reMode = DDMEvaluationMode.DataEntry; break;
                case 3: reMode = DDMEvaluationMode.PostCalc; break;
                case 4: reMode = DDMEvaluationMode.PreFiling; break;
                case 5: reMode = DDMEvaluationMode.PostFiling; break;
            }
            return reMode;
        }

        /// <summary>
        /// Формат-метод, который переводит ValType в строковое представление.
        /// </summary>
        /// <param name="type">Тип</param>
        public static string String(this ValType type)
        {
            // Every listed member round-trips through ValueEnum(string); any other value,
            // including ValType.NA, throws FormatException.
            switch (type)
            {
                case ValType.Boolean:
                    return strBoolean;
                case ValType.Date:
                    return strDate;
                case ValType.Currency:
                    return strCurrency;
                case ValType.Float:
                    return strFloat;
                case ValType.Integer:
                    return strInteger;
                case ValType.Enum:
                    return strEnum;
                case ValType.String:
                    return strString;
                case ValType.Array:
                    return strArray;
                default:
                    throw new FormatException();
            }
        }

        /// <summary>
        /// Формат-метод, который переводит ValType в символьное представление.
        /// </summary>
        /// <param name="type">Тип</param>
        public static char Char(ValType type)
        {
            // Unlike String, this is not an extension method; its letters read back through
            // ValueEnum(char), and ValType.NA or any unlisted value throws FormatException.
            switch (type)
            {
                case ValType.Boolean:
                    return chrBoolean;
                case ValType.Date:
                    return chrDateTime;
                case ValType.Currency:
                    return chrCurrency;
                case ValType.Float:
                    return chrFloat;
                case ValType.Integer:
                    return chrInteger;
                case ValType.Enum:
                    return chrEnum;
                case ValType.String:
                    return chrString;
                case ValType.Array:
                    return chrArray;
                default:
                    throw new FormatException();
            }
        }

        /// <summary>
        /// Формат-метод, который переводит строковое представление Type в ValType.
        /// </summary>
        /// <param name="input">Строковое представление</param>
        public static ValType ValueEnum(this string input)
        {
            //try to convert string easy
            switch (input)
            {
                case strBoolean: return ValType.Boolean;
                case strDate: return ValType.Date;
                case strCurrency: return ValType.Currency;
                case strFloat: return ValType.Float;
                case strInteger: return ValType.Integer;
                case strEnum: return ValType.Enum;
                case strString: return ValType.String;
                case strArray: return ValType.Array;
                default:
                    // Case folding lowers the whole string and raises its first character, so
                    // "DATE" and "dATe" both become "Date" and return ValType.Date. An empty
                    // string fails at chrl[0] with IndexOutOfRangeException rather than
                    // FormatException.
                    char[] chrl = input.ToLower().ToCharArray();
                    chrl[0] = char.ToUpper(chrl[0]);
                    input = new string(chrl);
                    //try to convert string in lowercase
                    switch (input)
                    {
                        case strBoolean: return ValType.Boolean;
                        case strDate: return ValType.Date;
                        case strCurrency: return ValType.Currency;
                        case strFloat: return ValType.Float;
                        case strInteger: return ValType.Integer;
                        case strEnum: return ValType.Enum;
                        case strString: return ValType.String;
                        case strArray: return ValType.Array;
                        default: throw new FormatException(); //give up...
                    }
            }
        }

        /// <summary>
        /// Формат-метод, который переводит символьное представление Type в ValType.
        /// </summary>
        /// <param name="input">Символьное представление</param>
        public static ValType ValueEnum(this char input)
        {
            //try to convert char easy
            switch (input)
            {
                // Uppercase letters match on the first pass; any other letter is retried after
                // char.ToUpper, so 'd' also yields ValType.Date.
                case chrBoolean: return ValType.Boolean;
                case chrDateTime: return ValType.Date;
                case chrCurrency: return ValType.Currency;
                case chrFloat: return ValType.Float;
                case chrInteger: return ValType.Integer;
                case chrEnum: return ValType.Enum;
                case chrString: return ValType.String;
                case chrArray: return ValType.Array;
                default:
                    //try to convert char in uppercase
                    switch (char.ToUpper(input))
                    {
                        case chrBoolean: return ValType.Boolean;
                        case chrDateTime: return ValType.Date;
                        case chrCurrency: return ValType.Currency;
                        case chrFloat: return ValType.Float;
                        case chrInteger: return ValType.Integer;
                        case chrEnum: return ValType.Enum;
                        case chrString: return ValType.String;
                        case chrArray: return ValType.Array;
                        // Any letter outside the eight in the table, such as 'X', throws here;
                        // ValueEnumSafe is the variant that returns null instead.
                        default: throw new FormatException(); //give up...
                    }
            }
        }

        /// <summary>
        /// Uses the same two-pass lookup as ValueEnum(char) but returns null on an unknown letter,
        /// so a caller can test a letter without a try block; it is called directly, not as an
        /// extension.
        /// </summary>
        public static ValType? ValueEnumSafe(char input)
        {
            //try to convert char easy
            switch (input)
            {
                case chrBoolean: return ValType.Boolean;
                case chrDateTime: return ValType.Date;
                case chrCurrency: return ValType.Currency;
                case chrFloat: return ValType.Float;
                case chrInteger: return ValType.Integer;
                case chrEnum: return ValType.Enum;
                case chrString: return ValType.String;
                case chrArray: return ValType.Array;
                default:
                    //try to convert char in uppercase
                    switch (char.ToUpper(input))
                    {
                        case chrBoolean: return ValType.Boolean;
                        case chrDateTime: return ValType.Date;
                        case chrCurrency: return ValType.Currency;
                        case chrFloat: return ValType.Float;
                        case chrInteger: return ValType.Integer;
                        case chrEnum: return ValType.Enum;
                        case chrString: return ValType.String;
                        case chrArray: return ValType.Array;
                        default: return null; //give up...
                    }
            }
        }

        /// <summary>
        /// Формат-метод, который переводит InputType в ValType.
        /// </summary>
        /// <param name="input">InputType</param>
        public static ValType ValueEnum(this InputType input)
        {
            // The number's band decides the value type: 0 is NA, 1–9 Boolean, 10–19 Currency,
            // 20–29 Integer, 30–39 Float, 40–49 Date, 50–59 Enum, and 60 upward String. For
            // example, a value of 25 passes the first three tests and returns Integer.
            // Convert.ToByte throws OverflowException for a value outside 0–255.
            var number = Convert.ToByte(input);
            if (number == 0) return ValType.NA;
            if (number < 10) return ValType.Boolean;
            if (number < 20) return ValType.Currency;
            if (number < 30) return ValType.Integer;
            if (number < 40) return ValType.Float;
            if (number < 50) return ValType.Date;
            if (number < 60) return ValType.Enum;
            return ValType.String;
        }

        public static string String(this InputType type)
        {
            // Returns the member name, which InputEnum(string) parses back when the name is longer
            // than one character; a value with no named member comes back as its number.
            return type.ToString();
        }

        public static InputType InputEnum(this char input)
        {
            // The lookup is case-sensitive with no uppercase retry, unlike ValueEnum(char), so 'a'
            // throws FormatException. Several letters share a target: 'A' and 'X' give Text, 'F'
            // and 'N' give Float, 'Q' and 'W' give MultiText, and 'B' and 'Z' give Check.
            switch (input)
            {
                case inpAlphanumeric: return InputType.Text;
                case inpBoolean: return InputType.Check;
                case inpCurrency: return InputType.Currency;
                case inpDate: return InputType.Date;
                case inpEnum: return InputType.Select;
                case inpFloat: return InputType.Float;

                case inpPhone: return InputType.TextPhone;
                case inpHugeEnum: return InputType.NestedSelect;
                case inpInteger: return InputType.Integer;
                case inpNumeric: return InputType.Float;

                case inpPostcode: return InputType.TextPostal;
                case inpMaskedText: return InputType.MaskedText;
                case inpPercent: return InputType.Percent;
                case inpMultilineText: return InputType.MultiText;

                case inpRadiobuttons: return InputType.Radio;
                case inpSIN: return InputType.TextSin;
                case inpCommand: return InputType.Command;
                case inpLabel: return InputType.Label;

                case inpNotes: return InputType.MultiText;
                case inpField: return InputType.Text;
                // 'Y' is a recognised letter but has no InputType, so it throws
                // NotImplementedException instead of FormatException.
                case inpYear: throw new NotImplementedException();
                case inpBinary: return InputType.Check; //just a handy default.

                default: throw new FormatException();
            }
        }

        public static InputType InputLegacy(this KeywordDataType input)
        {
            // Each listed kind folds onto the nearest InputType: the three text-like kinds give
            // Text, both currency kinds give Currency and the three date kinds give Date.
            switch (input)
            {
                case KeywordDataType.Alphanumerical:
                case KeywordDataType.NumericString:
                case KeywordDataType.DateDescription:
                    return InputType.Text;

                case KeywordDataType.Currency:
                case KeywordDataType.LargeCurrency:
                    return InputType.Currency;

                case KeywordDataType.Date:
                case KeywordDataType.DateDM:
                case KeywordDataType.DateMY:
                    return InputType.Date;

                case KeywordDataType.Enum:
                    return InputType.Select;

                case KeywordDataType.FloatingPoint:
                    return InputType.Float;

                case KeywordDataType.Integer:
                    return InputType.Integer;

                // MarchingYear, Unknown and any unlisted value throw NotImplementedException, so
                // callers get no fallback input type.
                case KeywordDataType.MarchingYear:
                    throw new NotImplementedException();

                case KeywordDataType.Paragraph:
                    return InputType.MultiText;

                case KeywordDataType.Percent:
                    return InputType.Percent;

                case KeywordDataType.PostCode:
                    return InputType.TextPostal;

                case KeywordDataType.Sin:
                    return InputType.TextSin;

                case KeywordDataType.Telephone:
                    return InputType.TextPhone;

                case KeywordDataType.Unknown:
                default:
                    throw new NotImplementedException();
            }
        }

        public static InputType InputEnum(this string input)
        {
            // A one-character string goes through the letter table, so "E" yields Select and a
            // lone digit such as "5" throws FormatException. Longer strings are parsed
            // case-sensitively as member names, and Enum.TryParse also accepts numeric text such
            // as "12". An empty string fails the parse and throws FormatException.
            return input.Length == 1
                ? InputEnum(input[0])
                : Enum.TryParse<InputType>(input, out var result) ? result : throw new FormatException(); ;
        }
        /// <summary>
        /// Формат-метод, который переводит TocType в строковое представление.
        /// </summary>
        /// <param name="type">Тип</param>
        public static string String(this TocType type)
        {
            // Returns the member name text, which TocEnum reads back.
            return type.ToString();
        }

        /// <summary>
        /// Формат-метод, который переводит строку в значение типа TocType.
        /// </summary>
        /// <param name="input">Строковое представление</param>
        public static TocType TocEnum(string input)
        {
            // Parses the member name case-sensitively, and Enum.TryParse also accepts numeric
            // text; null, empty or unknown text throws FormatException. Unlike the matching String
            // overload, this is not an extension method.
            return Enum.TryParse<TocType>(input, out TocType result) ? result : throw new FormatException();
        }
    }
}

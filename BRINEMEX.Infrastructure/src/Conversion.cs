using System;
using System.Globalization;
using System.Linq;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure
{
	/// <summary>
	/// Helpers that move loosely typed values between text, numbers, dates and flags, all formatted
	/// and parsed with one fixed culture so results do not depend on the machine's settings.
	/// </summary>
	public static class Conversion
	{
		public const string DateFormat = "yyyy-MM-dd";
		public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
		/// <summary>
		/// Every number and date in this class goes through this one culture, so "1.5" and
		/// "2024-01-31" style text reads the same on any host.
		/// </summary>
		static readonly CultureInfo neutral = CultureInfo.CreateSpecificCulture("en-GB");


		/// <summary>
		/// Converts an object to a string as accurately as possible.
		/// </summary>
		public static string ConvertToString(this object obj)
		{
			if (obj == null) return null;
			if (obj is String) return obj as String;
			if (obj is Byte) return ((Byte)obj).ToString(neutral);
			if (obj is Int16) return ((Int16)obj).ToString(neutral);
			if (obj is UInt16) return ((UInt16)obj).ToString(neutral);
			if (obj is Int32) return ((Int32)obj).ToString(neutral);
			if (obj is UInt32) return ((UInt32)obj).ToString(neutral);
			if (obj is Int64) return ((Int64)obj).ToString(neutral);
			if (obj is UInt64) return ((UInt64)obj).ToString(neutral);
			if (obj is Single) return ((Single)obj).ToString(neutral);
			if (obj is Double) return ((Double)obj).ToString(neutral);
			if (obj is Decimal) return ((Decimal)obj).ToString(neutral);
			// The DateTime Kind picks the text form: UTC values keep their time of day, all others
			// are cut to the date alone and lose any time part.
			if (obj is DateTime) {
				if (((DateTime)obj).Kind == DateTimeKind.Utc) {
					return ((DateTime)obj).ToString(DateTimeFormat, neutral);
				} else {
					return ((DateTime)obj).ToString(DateFormat, neutral);
				}
			}
			if (obj is Guid) return ((Guid)obj).ToString("D", neutral);
			// A char array would otherwise fall through to ToString, which gives the type name
			// rather than its characters.
			if (obj is char[]) return new String((char[])obj);
			return obj.ToString();
		}


		public static string FormatToString(string format, object value)
		{
			// A null value gives an empty string here, while any other value that is neither a
			// DateTime nor given with this one format gives null.
			if (value == null) return "";
			if (value is System.DateTime) return ConvertToDate(value).ToString(format, neutral);
			if (format == "dd/MM/yyyy") return ConvertToDate(value).ToString("dd/MM/yyyy", neutral);
			return null;
		}

		/// <summary>
		/// Flips the sign of a signed number or negates a bool; unsigned and unlisted types throw
		/// NotSupportedException.
		/// </summary>
		public static object Invert(object obj)
		{
			if (obj == null) return null;
			if (obj is bool) return !(bool)obj;
			if (obj is float) return (float)obj * (-1f);
			if (obj is double) return (double)obj * (-1.0);
			if (obj is decimal) return (decimal)obj * (-1);
			if (obj is short) return (short)obj * (-1);
			if (obj is int) return (int)obj * (-1);
			if (obj is long) return (long)obj * (-1L);
			if (obj is byte) throw new NotSupportedException();
			if (obj is ushort) throw new NotSupportedException();
			if (obj is uint) throw new NotSupportedException();
			throw new NotSupportedException();
		}

		public static bool IsNegative(object obj)
		{
			if (obj == null) return false;
			if (obj is float && (float)obj < 0.00f) return true;
			if (obj is double && (double)obj < 0.00) return true;
			if (obj is decimal && (decimal)obj < (decimal)0.00) return true;
			if (obj is short && (short)obj < 0) return true;
			if (obj is int && (int)obj < 0) return true;
			if (obj is long && (long)obj < 0) return true;
			return false;
		}

		/// <summary>
		/// Returns a negative value as it is and flips zero or a positive value, so 5 becomes -5
		/// and 0 stays 0; types Invert does not handle throw.
		/// </summary>
		public static object ConvertNegative(object obj)
		{
			if (obj == null) return null;
			if (IsNegative(obj) == false) return Invert(obj);
			return obj;
		}

        /// <summary>
        /// Returns the pattern text when it compiles as a regular expression, or an empty string
        /// when it does not.
        /// </summary>
        public static string ConvertToRegularExpressionSafe(string pattern)
        {
            System.String retval = System.String.Empty;
            try
            {
                retval = new System.Text.RegularExpressions.Regex(pattern).ToString();
            }
            catch (System.Exception)
            {
                retval = System.String.Empty;
            }

            return retval;
        }



		/// <summary>
		/// Converts a DateTime to a string that can be used for tagging
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <returns></returns>
		public static string DateStamp(DateTime obj)
		{
			return obj.ToString(neutral);
		}

        /// <summary>
        /// Converts tagged DateTime total string.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static DateTime ConvertStamp(string obj)
        {
            // A string that does not parse leaves DateTime.MinValue as the result rather than
            // throwing.
            DateTime val = DateTime.MinValue;
            DateTime.TryParse(obj, neutral, System.Globalization.DateTimeStyles.AssumeUniversal, out val);
            return val;
        }

		/// <summary>
		/// Converts any object type to the specified Interop type.
		/// </summary>
		/// <param name="type">ValType to convert to.</param>
		/// <param name="obj">Object containing value to convert.</param>
		/// <returns>Converted value of specified type.</returns>
		public static object ConvertTo(this ValType type, object obj)
		{
			// Each ValType maps to one converter; Boolean uses the lenient converter, so a value
			// of unknown kind becomes false instead of throwing.
			switch (type)
			{
			case ValType.Boolean:
				return ConvertToBooleanSafe(obj);
			case ValType.Date:
				return ConvertToDateNull(obj);
			case ValType.Currency:
				return ConvertToDecimal(obj);
			case ValType.Enum:
				return ConvertToUShort(obj);
			case ValType.Float:
				return ConvertToFloat(obj);
			case ValType.Integer:
				return ConvertToInteger(obj);
			case ValType.UInt:
				return ConvertToUInteger(obj);
			case ValType.Long:
				return ConvertToLong(obj);
			case ValType.ULong:
				return ConvertToULong(obj);
			case ValType.Short:
				return ConvertToShort(obj);
			case ValType.Byte:
				return ConvertToByte(obj);
			case ValType.SByte:
				return ConvertToSByte(obj);
			case ValType.String:
				return ConvertToString(obj);
            case ValType.Char:
                return ConvertToChar(obj);
			default:
				throw new FormatException("Cannot convert value to unknown type.");
			}
		}

		#region Safe Immediate Conversions
		/// <summary>
		/// Converts a Clarion boolean element from its basic value(s).
		/// </summary>
		/// <param name="obj">Basic value to interpret.</param>
		/// <returns>Boolean value, or false depending on the interpretation.</returns>
		public static bool ConvertToBooleanSafe(this object obj)
		{
            // Null, and any type not handled below, reads as false.
            if (obj == null)
            {
                return false;
            }

			if (obj is bool) return (bool)obj;

            // Only an int is treated as a number here; a long or decimal 1 falls through and gives
            // false.
            if (obj is int)
            {
                if ((int)obj == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

			if (obj is string)
			{
				// A one-character string must be a digit: "0" is false, any other digit is true,
				// and a letter such as "T" makes int.Parse throw.
				if ((obj as string).Length == 1)
				{
                    if (int.Parse(obj as string) == 0)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
				}
				// Longer strings must be "true" or "false" in any case, or Boolean.Parse throws.
				return Boolean.Parse(obj as string);
			}

			return false;
		}
		#endregion

		/// <summary>
		/// Converts a Clarion boolean element from its basic value(s).
		/// </summary>
		/// <param name="obj">Basic value to interpret.</param>
		/// <returns>Boolean value.</returns>
		public static bool ConvertToBoolean(this object obj)
		{
			if (obj is bool) return (bool)obj;
			// Unlike the lenient version, only a number equal to 1 is true, so 2 gives false here;
			// Convert.ToInt32 rounds fractions first, so 1.4 counts as true.
			if (IsNumber(obj)) return Convert.ToInt32(obj) == 1;
			if (obj is string)
			{
				if ((obj as string).Length == 1)
				{
                    if (int.Parse(obj as string) == 0)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
				}
				return Boolean.Parse(obj as string);
			}
			// Null lands here too, as it is neither bool, number nor string.
			throw new Exception("Not a valid boolean.");
		}

		/// <summary>
		/// Converts a Clarion boolean element from its basic value(s), with the ability to maintain a null value.
		/// </summary>
		/// <param name="obj">Basic value to interpret.</param>
		/// <returns>Boolean value.</returns>
		public static bool? ConvertToBooleanNull(this object obj)
		{
			if (obj == null) return null;
			// An asterisk marks masked input, which is treated as having no value.
			if (obj is string && (obj as string).Contains("*")) return null;
			return ConvertToBoolean(obj);
		}


		#region BYTE
		/// <summary>
		/// Converts an object value to a Nullable Byte.
		/// </summary>
		/// <param name="obj">Value to convert.</param>
		/// <returns>Nullable Byte value.</returns>
		public static byte? ConvertToByte(object obj)
		{
			if (obj == null) return null;
			if (obj is Byte) return (byte)obj;
			// A number outside 0 to 255 makes Convert.ToByte throw OverflowException.
			if (IsNumber(obj)) return Convert.ToByte(obj);
			if (obj is string)
			{
				byte val = 0;
                // An unparseable string gives null instead of throwing, unlike the other integer
                // converters, which null only masked text.
                if (Byte.TryParse(obj as string, NumberStyles.Integer, neutral, out val)) return val;
                return null;
			}
			throw new Exception("Not a valid byte.");
		}


        /// <summary>
        /// Converts an object value to a Nullable SByte.
        /// </summary>
        /// <param name="obj">Value to convert.</param>
        /// <returns>Nullable SByte value.</returns>
        public static sbyte? ConvertToSByte(object obj)
        {
            if (obj == null) return null;
            if (obj is sbyte) return (sbyte)obj;
            if (IsNumber(obj)) return Convert.ToSByte(obj);
            if (obj is string)
            {
                sbyte val = 0;
                if (SByte.TryParse(obj as string, NumberStyles.Integer, neutral, out val)) return val;
                return null;
            }
            throw new Exception("Not a valid sbyte.");
        }
		#endregion
        #region CHAR
        /// <summary>
        /// Converts an object value to a Nullable Char.
        /// </summary>
        /// <param name="obj">Value to convert.</param>
        /// <returns>Nullable Char value.</returns>
        public static char? ConvertToChar(object obj)
        {
            if (obj == null) return null;
            if (obj is Char) return (char)obj;
            if (obj is string)
            {
                string str = (obj as string);
                // Only a string of exactly one character converts; an empty or longer string
                // throws.
                if (str.Length == 1) return str.First();
            }
            throw new Exception("Not a valid char.");
        }
        #endregion
        #region DATE
        /// <summary>
        /// Converts an object value to a DateTime value.
        /// </summary>
        /// <param name="obj">Value to convert.</param>
        /// <returns>Converted DateTime value.</returns>
        public static DateTime ConvertToDate(object obj)
        {
            // Convert from database (or other DateTime serialization).
            DateTime val = DateTime.MinValue;
            if (obj is DateTime) return (DateTime)obj;
            if (obj is string)
            {
                // Surrounding whitespace is trimmed before any format is tried.
                string str = (obj as string).Trim();

                // Deal with tagged dates (with UTC).  If it's one, DateTime should be accurate already.
                if (str.Contains(" ") && DateTime.TryParseExact(str, DateTimeFormat, neutral, DateTimeStyles.AssumeLocal, out val))
                {
                    // The parsed wall-clock ticks are relabelled as UTC without any time-zone
                    // shift, matching how the stamp was written.
                    var utc = new DateTime(val.Ticks, DateTimeKind.Utc);
                    if (utc == DateTime.MinValue) utc = new DateTime(val.Year, val.Month, val.Day, val.Hour, val.Minute, val.Second, val.Millisecond, DateTimeKind.Utc);
                    return utc;
                }

                // Remaining are in old in-house format.
                if (DateTime.TryParseExact(str, DateFormat, neutral, DateTimeStyles.AssumeLocal, out val))
                    return val;

                // Against my better judgement.
                if (DateTime.TryParse(str, neutral, DateTimeStyles.AssumeLocal, out val))
                    return val;
            }
            throw new Exception("Not a valid date.");
        }

		/// <summary>
		/// Converts an object value to a Nullable DateTime value.
		/// </summary>
		/// <param name="obj">Value to convert.</param>
		/// <returns>Nullable DateTime value.</returns>
		public static DateTime? ConvertToDateNull(this object obj)
		{
			if (obj == null) return null;
			// A boxed DateTime? is a boxed DateTime or null, so this check and the next one match
			// the same values.
			if (obj is DateTime?) return (DateTime?)obj;
			if (obj is DateTime) return (DateTime)obj;
			if (obj is string)
			{
				var str = obj as string;
                // Blank and masked strings mean no date; any other failure is also swallowed below
                // and returns null.
                if (String.IsNullOrWhiteSpace(str)) return null;
                // Contains mask
                if (str.Contains("*")) return null;
			}

			DateTime? retVal = null;
            try { retVal = ConvertToDate(obj); }
            catch { }
            return retVal;
		}
		#endregion
		#region INTEGER
		/// <summary>
		/// Converts an object value to a Nullable Int32.
		/// </summary>
		/// <param name="obj">Value to convert.</param>
		/// <returns>Nullable Int32 value.</returns>
		public static int? ConvertToInteger(this object obj)
		{
			if (obj == null) return null;
			if (obj is int) return (int?)obj;
			if (IsNumber(obj)) return Convert.ToInt32(obj);
			if (obj is string)
			{
				int val = 0;
				if (int.TryParse(obj as string, NumberStyles.Integer, neutral, out val)) return val;
				// Masked text gives null, while any other unparseable string, or a bool or char,
				// throws.
				if ((obj as string).Contains("*")) return null;
			}
			throw new Exception("Not a valid integer");
		}

		/// <summary>
		/// Converts an object value to a Nullable unsigned Int32.
		/// </summary>
		/// <param name="obj">Value to convert.</param>
		/// <returns>Nullable unsigned Int32 value.</returns>
		public static UInt32? ConvertToUInteger(this object obj)
		{
			if (obj == null) return null;
			if (obj is UInt32) return (UInt32?)obj;
			if (IsNumber(obj)) return Convert.ToUInt32(obj);
			
			if (obj is string)
			{
				uint val = 0;
                if (UInt32.TryParse(obj as string, NumberStyles.Integer, neutral, out val)) return val;
                if ((obj as string).Contains("*")) return null;
			}

			// A bool maps to 1 for true and 2 for false, not 0, so false is never stored as zero.
			if (obj is Boolean) return (bool)obj ? (UInt32)1 : (UInt32)2;

			throw new Exception("Not a valid unsigned integer.");
		}
		/// <summary>
		/// Converts an object value to a Nullable Int64.
		/// </summary>
		/// <param name="obj">Value to convert.</param>
		/// <returns>Nullable Int64 value.</returns>
		public static long? ConvertToLong(object obj)
		{
			if (obj == null) return null;
			if (obj is long) return (long?)obj;
			if (IsNumber(obj)) return Convert.ToInt64(obj);
			if (obj is string)
			{
				long val = 0;
                if (Int64.TryParse(obj as string, NumberStyles.Integer, neutral, out val)) return val;
                if ((obj as string).Contains("*")) return null;
			}
			throw new Exception("Not a valid long");
		}

		/// <summary>
		/// Converts an object value to a Nullable unsigned Int64.
		/// </summary>
		/// <param name="obj">Value to convert.</param>
		/// <returns>Nullable unsigned Int64 value.</returns>
		public static UInt64? ConvertToULong(object obj)
		{
			if (obj == null) return null;
			if (obj is UInt64) return (UInt64?)obj;
			if (IsNumber(obj)) return Convert.ToUInt64(obj);
			if (obj is string)
			{
				UInt64 val = 0;
                if (UInt64.TryParse(obj as string, NumberStyles.Integer, neutral, out val)) return val;
                if ((obj as string).Contains("*")) return null;
			}
			// Same mapping as the other unsigned converters: true is 1 and false is 2.
			if (obj is Boolean) return (bool)obj ? (UInt64)1 : (UInt64)2;
			throw new Exception("Not a valid unsigned long.");
		}

		/// <summary>
		/// Converts an object value to a Nullable Int16.
		/// </summary>
		/// <param name="obj">Value to convert.</param>
		/// <returns>Nullable Int16 value.</returns>
		public static short? ConvertToShort(this object obj)
		{
			if (obj == null) return null;
			if (obj is short) return (Int16)obj;
			if (IsNumber(obj)) return Convert.ToInt16(obj);
			if (obj is string)
			{
				short val = 0;
				if (short.TryParse(obj as string, NumberStyles.Integer, neutral, out val)) return val;
				if ((obj as string).Contains("*")) return null;
			}
			throw new Exception("Not a valid short.");
		}

		/// <summary>
		/// Converts an object value to a Nullable unsigned Int16.
		/// </summary>
		/// <param name="obj">Value to convert.</param>
		/// <returns>Nullable unsigned Int16 value.</returns>
		public static UInt16? ConvertToUShort(this object obj)
		{
			if (obj == null) return null;
			if (obj is UInt16) return (UInt16)obj;
			// Negative numbers or values above 65535 make Convert.ToUInt16 throw
			// OverflowException.
			if (IsNumber(obj)) return Convert.ToUInt16(obj);

			if (obj is string)
			{
                var str = obj as string;
                // An empty string means no value here; whitespace still goes on to parsing and
                // throws.
                if (string.IsNullOrEmpty(str)) return null;

                UInt16 val = 0;
                if (UInt16.TryParse(str, NumberStyles.Integer, neutral, out val)) return val;
                if (str.Contains("*")) return null;
			}

			if (obj is bool)
			{
				if ((bool)obj) return 1;
				// False maps to 2 rather than 0, as in the other unsigned converters.
				return 2;
			}

			throw new Exception("Not a valid unsigned short.");
		}
		#endregion
		#region FLOAT
		/// <summary>
		/// Converts an object value to a Nullable Double.
		/// </summary>
		/// <param name="obj">Value to convert.</param>
		/// <returns>Nullable Double value.</returns>
		public static double? ConvertToFloat(this object obj)
		{
			if (obj == null) return null;
			if (obj is double) return (double?)obj;
			if (IsNumber(obj)) return Convert.ToDouble(obj);
			if (obj is string)
			{
				double val = 0;
				// NumberStyles.Float allows an exponent but no thousands separator, so "1,000"
				// fails here while the decimal parse below accepts it.
				if (double.TryParse(obj as string, NumberStyles.Float, neutral, out val)) return val;
				if ((obj as string).Contains("*")) return null;
			}
			throw new Exception("Not a valid float.");
		}
		/// <summary>
		/// Converts an object value to a nullable Decimal.
		/// </summary>
		/// <param name="obj">Value to convert.</param>
		/// <returns>Nullable Decimal value.</returns>
		public static decimal? ConvertToDecimal(this object obj)
		{
			if (obj == null) return null;
			if (obj is decimal) return (decimal?)obj;
			if (IsNumber(obj)) return Convert.ToDecimal(obj);
			if (obj is string)
			{
				decimal val = 0.0M;
				// NumberStyles.Number allows thousands separators but no exponent, so "1e3" fails.
				if (decimal.TryParse(obj as string, NumberStyles.Number, neutral, out val)) return val;
				if ((obj as string).Contains("*")) return null;
			}
			throw new Exception("Not a valid decimal.");
		}
		/// <summary>
		/// Compares a double with a decimal.
		/// </summary>
		/// <param name="d">The double to compare.</param>
		/// <param name="m">The decimal to compare.</param>
		/// <returns>Comparison result.</returns>
		public static Int32 Compare(decimal m, double d)
		{
			if (Double.IsNaN(d)) throw new ArgumentException();
			// A double below the decimal range is always smaller than m; the value reported is the
			// one from the double's side.
			if (Double.IsNegativeInfinity(d) || d < (double)Decimal.MinValue) return 1;
			if (Double.IsPositiveInfinity(d) || d > (double)Decimal.MaxValue) return -1;
			// Convert.ToDecimal rounds the double to at most 15 significant digits, so values very
			// close together may compare as equal.
			return m.CompareTo(Convert.ToDecimal(d));
		}

		/// <summary>
		/// Compares a double with a decimal.
		/// </summary>
		/// <param name="d">The double to compare.</param>
		/// <param name="m">The decimal to compare.</param>
		/// <returns>Comparison result.</returns>
		public static Int32 Compare(double d, decimal m)
		{
			return -Compare(m, d);
		}
		#endregion

		/// <summary>
		/// Determines if the object passed is a numer of any sort.
		/// </summary>
		/// <param name="value">The object to check.</param>
		/// <returns>True if the object is a number.</returns>
		public static bool IsNumber(object value)
		{
            // Covers only the built-in numeric types; char and bool are not numbers here.
            return value is sbyte
                || value is byte
                || value is short
                || value is ushort
                || value is int
                || value is uint
                || value is long
                || value is ulong
                || value is float
                || value is double
                || value is decimal;
		}


		/// <summary>
		/// Null counts as convertible to any type; ValTypes not listed in the switch always return
		/// false.
		/// </summary>
		public static bool IsConvertible(object obj, ValType valType)
		{
			if (obj == null) return true;
			try
			{
				switch (valType)
				{
					case ValType.Boolean:
						// Uses the strict boolean converter, so a string such as "yes" counts as
						// not convertible.
						ConvertToBoolean(obj);
						return true;
					case ValType.Date:
						ConvertToDate(obj);
						return true;
					case ValType.Currency:
						ConvertToDecimal(obj);
						return true;
                    case ValType.Float:
                        ConvertToFloat(obj);
                        return true;
                    case ValType.Integer:
                        ConvertToInteger(obj);
                        return true;
					case ValType.Enum:
						ConvertToUShort(obj);
						return true;
					case ValType.String:
						ConvertToString(obj);
						return true;
				}
			}
			catch
			{

			}
			return false;
		}


		/// <summary>
		/// Guesses a ValType for a value, mapping boxed types straight to their ValType and testing
		/// strings in a fixed order.
		/// </summary>
		public static ValType ClosestMatchedType(object obj)
		{
            if (obj == null) return ValType.NA;

			if (obj is bool) return ValType.Boolean;
			if (obj is ushort) return ValType.Enum;
			if (obj is int) return ValType.Integer;
			if (obj is double) return ValType.Float;
			if (obj is decimal) return ValType.Currency;
			if (obj is DateTime) return ValType.Date;


			if (obj is string)
			{
				// Order matters: a date is tried first, and since every integer string also parses
				// as a decimal, numeric text such as "5" is always reported as Currency and the
				// later Float, Integer and Enum checks do not match it.
				if (ParseDate(obj as string).HasValue) return ValType.Date;
				if (ParseDecimal(obj as string).HasValue) return ValType.Currency;
				if (ParseDouble(obj as string).HasValue) return ValType.Float;
				if (ParseInteger(obj as string).HasValue) return ValType.Integer;
				if (ParseUShort(obj as string).HasValue) return ValType.Enum;
				if (ParseBoolean(obj as string).HasValue) return ValType.Boolean;
				return ValType.String;
			}

			return ValType.NA;
		}


        /// <summary>
        /// Accepts one-character digits, with only 1 as true, and the letters T or F in any case;
        /// other text gives null instead of throwing.
        /// </summary>
        public static bool? ParseBoolean(string obj)
        {
            // A null string throws NullReferenceException on this check.
            if (obj.Length == 1)
            {
                int val = 0;
                // This parse uses the current culture, not the neutral one.
                if (int.TryParse(obj, out val)) return val == 1;
                if (String.Compare(obj, "T", true) == 0) return true;
                if (String.Compare(obj, "F", true) == 0) return false;
            }

            bool temp = false;
            if (Boolean.TryParse(obj, out temp)) return temp;

            return null;
        }
        public static DateTime? ParseDate(string obj)
        {
            DateTime retVal = DateTime.MinValue;
            if (DateTime.TryParseExact(obj, Conversion.DateFormat, neutral, DateTimeStyles.AssumeLocal, out retVal)) return retVal;
            else if (DateTime.TryParse(obj, neutral, DateTimeStyles.AssumeLocal, out retVal)) return retVal;
            return null;
        }
        public static int? ParseInteger(string obj)
        {
            int retVal = 0;
            if (int.TryParse(obj, NumberStyles.Integer, neutral, out retVal)) return retVal;
            return null;
        }
        public static ushort? ParseUShort(string obj)
        {
            ushort retVal = 0;
            if (ushort.TryParse(obj, NumberStyles.Integer, neutral, out retVal)) return retVal;
            return null;
        }
        public static double? ParseDouble(string obj)
        {
            double retVal = 0.0;
            if (double.TryParse(obj, NumberStyles.Float, neutral, out retVal)) return retVal;
            return null;
        }
        public static decimal? ParseDecimal(string obj)
        {
            decimal retVal = 0.0M;
            if (decimal.TryParse(obj, NumberStyles.Number, neutral, out retVal)) return retVal;
            return null;
        }
	}
}

/*
 * Trims tax field text and converts it between stored and display forms. Format splits
 * six-character postal codes with a space and upper-cases them. FormatBack turns displayed money
 * and date text back into stored form. Null or empty input comes back unchanged, and types with no
 * case come back only trimmed.
 */
using System;
using System.Text.RegularExpressions;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;

namespace Modules.T2.Conversions.NOA
{
	public class CRAFieldFormatter : ITaxDataFieldFormatter
	{
		public string Format(string value, KeywordDataType type)
		{
			string clean = value?.Trim();

			string result = clean;
			if (!string.IsNullOrEmpty(clean))
			{
				switch (type)
				{
					case KeywordDataType.TT_POSTCODE:
						// Only six-character codes get the space, so "a1b2c3" becomes "A1B 2C3";
						// codes of any other length are only upper-cased.
						if (clean.Length == 6)
						{
							result = clean.Substring(0, 3) + " " + clean.Substring(3, 3);
						}
						result = result.ToUpperInvariant();
						break;
				}
			}

			return result;
		}

		public string FormatBack(string value, KeywordDataType type)
		{
			string clean = value?.Trim();

			string result = clean;
			if (!string.IsNullOrEmpty(clean))
			{
				switch (type)
				{
					case KeywordDataType.TT_MONEY:
						// Works on the trimmed value. Example: "1 234,5" becomes "1234.50": a
						// trailing two-digit comma part turns decimal, thousands commas and spaces
						// drop, and a single cents digit gets a zero.
						result = Regex.Replace(Regex.Replace(Regex.Replace(Regex.Replace(clean, ",(\\d{2})$", ".$1"), ",(\\d{3})", "$1"), "\\s(\\d{3})", "$1"), "\\.(?<cents>\\d)$", ".${cents}0");
						break;
					case KeywordDataType.TT_DATE:
						// A date that does not parse is returned trimmed but otherwise as given.
						if (DateTime.TryParse(clean, out var date))
						{
							result = Conversion.ConvertToString(date);
							break;
						}
						break;
				}
			}

			return result;
		}
	}
}

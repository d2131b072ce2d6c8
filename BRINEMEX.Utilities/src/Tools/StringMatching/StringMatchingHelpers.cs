/*
 * Prepares text for comparison by applying, in a fixed order, each step whose flag is set in a
 * StringMatchingOptions value. Punctuation is removed first, then special characters, then white
 * space is removed or collapsed, and finally diacritics are stripped and the text is lower-cased.
 * The individual steps are also public, and each one returns null or empty input unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace BRINEMEX.Utilities.Tools.StringMatching;

/// <summary>
/// Helper class for performing "normal" text comparisons and normalization.
/// </summary>
public static class StringMatchingHelpers
{
	public static string NormalizeString(string text, StringMatchingOptions options)
	{
		string normalized_text = text;

		// no modification needs to be done, just return.
		if( options == StringMatchingOptions.None || string.IsNullOrEmpty(text) )
			return normalized_text;

		// normalize
		if( (options & StringMatchingOptions.IgnorePunctuation) == StringMatchingOptions.IgnorePunctuation )
		{
			normalized_text = StringMatchingHelpers.IgnorePunctuation(normalized_text);
		}
		if( (options & StringMatchingOptions.RemoveSpecialCharacters) == StringMatchingOptions.RemoveSpecialCharacters )
		{
			// Only letters, digits and white space are kept, so "a-b!c" becomes "abc".
			normalized_text = new string(normalized_text.Where(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)).ToArray());
		}
		if( (options & StringMatchingOptions.IgnoreWhiteSpace) == StringMatchingOptions.IgnoreWhiteSpace )
		{
			normalized_text = new string(normalized_text.Where(c => !char.IsWhiteSpace(c)).ToArray());
		}
		if( (options & StringMatchingOptions.TrimAndReduceWhiteSpace) == StringMatchingOptions.TrimAndReduceWhiteSpace )
		{
			// Splitting with a null separator array splits on any white space and drops the empty
			// pieces, so "  a \t b " becomes "a b".
			normalized_text = string.Join(" ", normalized_text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
		}
		if( (options & StringMatchingOptions.FuzzyMatch) == StringMatchingOptions.FuzzyMatch )
		{
			// FuzzyMatch only adds these two flags to the local copy of the options; it works only
			// because this check comes before the diacritic and case steps.
			options |= StringMatchingOptions.IgnoreDiacritics | StringMatchingOptions.IgnoreCase;
		}
		if( (options & StringMatchingOptions.IgnoreDiacritics) == StringMatchingOptions.IgnoreDiacritics )
		{
			normalized_text = StringMatchingHelpers.IgnoreDiacritics(normalized_text);
		}
		if( (options & StringMatchingOptions.IgnoreCase) == StringMatchingOptions.IgnoreCase )
		{
			normalized_text = StringMatchingHelpers.IgnoreCase(normalized_text);
		}
		return normalized_text;
	}

	public static string IgnoreCase(string text)
	{
		string normalized_text = text;

		if( !string.IsNullOrEmpty(text) )
		{
			var sb = new StringBuilder();
			foreach( char c in text )
			{
				// The invariant culture keeps the result the same whatever the current culture is.
				sb.Append(char.ToLowerInvariant(c));
			}
			normalized_text = sb.ToString();
		}

		return normalized_text;
	}

	public static string IgnorePunctuation(string text)
	{
		string normalized_text = text;

		if( !string.IsNullOrEmpty(normalized_text) )
		{
			var sb = new StringBuilder();
			foreach( char c in text )
			{
				if( !char.IsPunctuation(c) )
					sb.Append(c);
			}
			normalized_text = sb.ToString();
		}

		return normalized_text;
	}
	// http://meta.stackexchange.com/questions/7435/non-us-ascii-characters-dropped-when-ano
	public static string IgnoreDiacritics(string text)
	{
		string normalized_text = text;

		if( !string.IsNullOrEmpty(text) )
		{
			// Form D splits each accented letter into its base letter plus non-spacing marks, and
			// the marks are dropped; "é" becomes "e", and the remaining text is recomposed to form
			// C.
			string formD = text.Normalize(NormalizationForm.FormD);
			var sb = new StringBuilder();
			foreach( char c in formD )
			{
				var uc = CharUnicodeInfo.GetUnicodeCategory(c);
				if( uc != UnicodeCategory.NonSpacingMark )
				{
					sb.Append(c);
				}
			}
			normalized_text = sb.ToString().Normalize(NormalizationForm.FormC);
		}

		return normalized_text;
	}
}

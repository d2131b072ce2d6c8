using System;

namespace BRINEMEX.Utilities.Tools.StringMatching;

/// <summary>
/// Options applied to text before it is compared.
/// </summary>
[Flags]
public enum StringMatchingOptions : byte
{
	None = 0,
	IgnoreCase = 1,
	IgnoreDiacritics = 2,
	IgnorePunctuation = 4,
	IgnoreAccents = IgnoreDiacritics,
	/// <summary>Removes every white-space character.</summary>
	IgnoreWhiteSpace = 8,
	/// <summary>Trims the ends and turns each run of white space into one space.</summary>
	TrimAndReduceWhiteSpace = 16,
	/// <summary>Keeps only letters, digits and white space.</summary>
	RemoveSpecialCharacters = 32,
	/// <summary>Letters compare without case or accents.</summary>
	FuzzyMatch = 64
}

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
	IgnorePunctuation = 4
}

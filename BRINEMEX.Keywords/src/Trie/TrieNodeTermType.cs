namespace BRINEMEX.Keywords.Trie
{
	/// <summary>
	/// Byte-backed with values 0 to 5 in declaration order; reordering or inserting members changes
	/// stored values.
	/// </summary>
	public enum TrieNodeTermType : byte
	{
		Root,
		Applicant,
		Keyword,
		KeywordEnum,
		Instance,
		Jurisdiction,
		/// <summary>
		/// An applicant reference ("cc", M1, A2): the applicant level, so its default key is "M0".
		/// </summary>
		Reference = Applicant,
		/// <summary>
		/// Numeric ("E3") and alphabetic ("EANY") enumeration terms are both typed KeywordEnum.
		/// </summary>
		EnumNumeric = KeywordEnum,
		EnumAlpha = KeywordEnum
	}
}

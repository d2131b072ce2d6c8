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
		Jurisdiction
	}
}

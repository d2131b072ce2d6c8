using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Extensions;

namespace BRINEMEX.Keywords.Trie
{
	/// <summary>
	/// A trie node for an applicant
	/// </summary>
	internal class ApplicantTrieNode<TValue> : BaseTrieNode<TValue> where TValue : class
	{
		/// <summary>
		/// Constructs a node
		/// </summary>
		/// <param name="parent">The parent node</param>		
		public ApplicantTrieNode(BaseTrieNode<TValue> parent, string key)
			: base(parent, key)
		{
		}

		/// <summary>
		/// Gets the term type for the node
		/// </summary>
		public override TrieNodeTermType TermType
		{
			get { return TrieNodeTermType.Applicant; }
		}

		/// <summary>
		/// Determines if the specified type of child node is valid
		/// </summary>
		public override bool IsValidChild(TrieNodeTermType termType)
		{
			// Only keyword nodes may be added directly under an applicant.
			return termType == TrieNodeTermType.Keyword;
		}

		protected override IEnumerable<BaseTrieNode<TValue>> LookupApplicantTerm(string term)
		{
			// Yields this node only when the term matches its key, otherwise nothing.
			if (Matches(term)) yield return this;
		}

		protected override bool IsDefaultKey(string term)
		{
			// Uses the node's key comparer, so the default key is compared under the same rules as
			// other keys.
			return _KeyComparer.Equals(ApplicantTrieNode.DefaultKey, term);
		}
	}


    internal class ApplicantTrieNode : BaseTrieNode
    {
		public const string DefaultKey = "M0";

		public const char Prefix = 'M';

		public static string MakeKey(object term)
		{
			// Null is returned for null, non-string or non-digit input, so callers must handle a
			// missing key.
			string key = null;
			if (term != null)
			{
				string str = term as string;
				// The term counts as numeric only if the leading run of digits covers the whole
				// string; an empty string passes this test.
				bool isDigit = (str != null) && (str.Span(c => Char.IsDigit(c)) == str.Length);
				if (isDigit)
				{
					// Digits get the prefix, e.g. "2" becomes "M2", and "0" becomes the default
					// key.
					key = String.Format("{0}{1}", Prefix, term);
				}
			}
			return key;
		}
  

    }
}

using System;
using System.Collections.Generic;

namespace BRINEMEX.Keywords.Trie
{
	/// <summary>
	/// A trie node matching any enumeration term
	/// </summary>
	internal class AnyEnumTrieNode<TValue> : BaseTrieNode<TValue> where TValue : class
	{
		/// <summary>
		/// Constructs a node
		/// </summary>
		/// <param name="parent">The parent node</param>
		public AnyEnumTrieNode(BaseTrieNode<TValue> parent)
			: base(parent, AnyEnumTrieNode.ANY_ENUM)
		{
		}

		/// <summary>
		/// Get the term type for the node
		/// </summary>
		public override TrieNodeTermType TermType
		{
			// This node sits at the keyword-enumeration level even though it matches any term.
			get { return TrieNodeTermType.KeywordEnum; }
		}

		public override bool IsValidChild(TrieNodeTermType termType)
		{ 
			// Below a wildcard enumeration, a keyword or a numeric or alphabetic enumeration may
			// follow.
			return (termType == TrieNodeTermType.Keyword ||
					termType == TrieNodeTermType.EnumNumeric ||
					termType == TrieNodeTermType.EnumAlpha);
		}

		/// <summary>
		/// Every enumeration term matches, so this node is yielded whatever the term.
		/// </summary>
		protected override IEnumerable<BaseTrieNode<TValue>> LookupEnumTerm(string term)
		{
			yield return this;
		}
	
	}

    internal class AnyEnumTrieNode : BaseTrieNode
    {
		internal const string ANY_ENUM = "EANY";

		public static bool IsAnyEnum(string key)
		{
			// Ordinal, case-sensitive comparison; only the exact key matches.
			return String.Equals(ANY_ENUM, key);
		}
    }

   
}

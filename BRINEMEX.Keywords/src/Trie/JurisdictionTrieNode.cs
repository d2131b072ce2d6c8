/*
 * Provides the jurisdiction-token node kind, which is always a leaf because it accepts no children
 * and uses J0 as its wildcard key. A helper builds J-prefixed keys.
 */
using System;
using BRINEMEX.Infrastructure.Extensions;

namespace BRINEMEX.Keywords.Trie
{
    internal class JurisdictionTrieNode<TValue> : BaseTrieNode<TValue> where TValue : class
    {
        public JurisdictionTrieNode(BaseTrieNode<TValue> parent, string key) : base(parent, key) {}

        public override TrieNodeTermType TermType
        {
            get
            {
                return TrieNodeTermType.Jurisdiction;
            }
        }

        /// <summary>
        /// Because every type is rejected, AddChild drops any token after a jurisdiction token.
        /// </summary>
        public override bool IsValidChild(TrieNodeTermType termType)
        {
            return false;
        }

        protected override bool IsDefaultKey(string term)
        {
            return _KeyComparer.Equals(JurisdictionTrieNode.DefaultKey, term);
        }
    }

    internal class JurisdictionTrieNode : BaseTrieNode
    {
        public const string DefaultKey = "J0";
        public const char Prefix = 'J';
        /// <summary>
        /// "7" becomes J7; a non-digit or non-string input gives null, and KeywordTrie.MakeKey
        /// falls back to J0.
        /// </summary>
        public static string MakeKey(object term)
        {
            string key = null;
            if (term != null)
            {
                string s = term as string;
                if (s != null)
                {
                    if (s.Span(c => char.IsDigit(c)) == s.Length)
                    {
                        key = string.Format("{0}{1}", Prefix, s);
                    }
                }
            }
            return key;
        }
    }
}

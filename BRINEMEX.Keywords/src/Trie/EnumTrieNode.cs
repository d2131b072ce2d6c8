/*
 * Provides the enum-token node kind and its key helpers. The generic class holds keyword, instance
 * and jurisdiction children and treats E0 as matching any enum token. The non-generic class builds
 * enum keys from digit strings.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Extensions;

namespace BRINEMEX.Keywords.Trie
{
    internal class EnumTrieNode<TValue> : BaseTrieNode<TValue> where TValue : class
    {
        public EnumTrieNode(BaseTrieNode<TValue> parent, string key) : base(parent, key) {}

        public override TrieNodeTermType TermType
        {
            get
            {
                return TrieNodeTermType.KeywordEnum;
            }
        }

        public override bool IsValidChild(TrieNodeTermType termType)
        {
            switch (termType)
            {
                case TrieNodeTermType.Keyword: 
                case TrieNodeTermType.Instance: 
                case TrieNodeTermType.Jurisdiction:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Used by CreateChildNode: keys accepted by AnyEnumTrieNode.IsAnyEnum get that node kind,
        /// and every other key gets a plain enum node.
        /// </summary>
        public static BaseTrieNode<TValue> Create(BaseTrieNode<TValue> parent, string key)
        {
            BaseTrieNode<TValue> node = null;

            if (AnyEnumTrieNode.IsAnyEnum(key))
	        {
                node = new AnyEnumTrieNode<TValue>(parent);
	        }
            else
            {
                node = new EnumTrieNode<TValue>(parent, key);
            }
            return node;
        }

        protected override bool IsDefaultKey(string term)
        {
            return _KeyComparer.Equals(EnumTrieNode.DefaultKey, term);
        }

        /// <summary>
        /// Yields only this node and never recurses, so enum lookups stay one level below the
        /// searching node.
        /// </summary>
        protected override IEnumerable<BaseTrieNode<TValue>> LookupEnumTerm(string term)
        {
            if (Matches(term))
            {
                yield return this;
            }
        }
    }

    internal class EnumTrieNode : BaseTrieNode
    {
        public const string DefaultKey = "E0";
        public const char Prefix = 'E';
        /// <summary>
        /// Prefixes E to a string of digits, e.g. "12" becomes E12. A null, a non-string such as
        /// the int 12, or a string with other characters gives null, and KeywordTrie.MakeKey then
        /// falls back to E0.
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

/*
 * Provides the instance-token node kind, which holds keyword and jurisdiction children and treats
 * I0 as matching any instance token. A helper builds I-prefixed keys.
 */
using System;
using BRINEMEX.Infrastructure.Extensions;

namespace BRINEMEX.Keywords.Trie
{
    internal class InstanceTrieNode<TValue> : BaseTrieNode<TValue> where TValue : class
    {
        public InstanceTrieNode(BaseTrieNode<TValue> parent, string key) : base(parent, key) {}

        public override TrieNodeTermType TermType
        {
            get
            {
                return TrieNodeTermType.Instance;
            }
        }

        /// <summary>
        /// Enum and instance tokens are refused, so AddChild stops here when one of them follows an
        /// instance token.
        /// </summary>
        public override bool IsValidChild(TrieNodeTermType termType)
        {
            switch (termType)
            {
                case TrieNodeTermType.Keyword:
                case TrieNodeTermType.Jurisdiction:
                    return true;
                default:
                    return false;
            }
        }

        protected override bool IsDefaultKey(string term)
        {
            return _KeyComparer.Equals(InstanceTrieNode.DefaultKey, term);
        }
    }

    internal class InstanceTrieNode : BaseTrieNode
    {
        public const string DefaultKey = "I0";
        public const char Prefix = 'I';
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

/*
 * Provides the top node of a trie, which has no parent or key and refuses values. It accepts only
 * applicant and keyword children, and it answers the applicant lookups that other nodes pass up to
 * it by testing those applicant children.
 */
using System.Collections.Generic;
using System.Linq;

namespace BRINEMEX.Keywords.Trie
{
    internal class RootTrieNode<TValue> : BaseTrieNode<TValue> where TValue : class
    {
        /// <summary>
        /// With a null key the root never matches a token, since tokens are never empty.
        /// </summary>
        public RootTrieNode() : base(null, null) {}

        public override TrieNodeTermType TermType
        {
            get
            {
                return TrieNodeTermType.Root;
            }
        }

        public override bool IsValidChild(TrieNodeTermType termType)
        {
            switch (termType)
            {
                case TrieNodeTermType.Applicant:
                case TrieNodeTermType.Keyword: 
                    return true;
                default:
                    return false;
            }
        }

        public override bool AcceptsValues
        {
            get { return false; }
        }

        protected override IEnumerable<BaseTrieNode<TValue>> LookupApplicantTerm(string term)
        {
            return Children.Where(x => x.TermType == TrieNodeTermType.Applicant && x.Matches(term));
        }
    }
}

/*
 * Provides the keyword-token node kind, which accepts keyword, enum, instance and jurisdiction
 * children but no applicant ones. Having no default key, it matches only its own key, compared
 * case-insensitively.
 */
namespace BRINEMEX.Keywords.Trie
{
    internal class KeywordTrieNode<TValue> : BaseTrieNode<TValue> where TValue : class
    {
        public KeywordTrieNode(BaseTrieNode<TValue> parent, string key) : base(parent, key) {}

        public override TrieNodeTermType TermType
        {
            get
            {
                return TrieNodeTermType.Keyword;
            }
        }

        public override bool IsValidChild(TrieNodeTermType termType)
        {
            switch (termType)
            {
                case TrieNodeTermType.Keyword: 
                case TrieNodeTermType.KeywordEnum: 
                case TrieNodeTermType.Instance:
                case TrieNodeTermType.Jurisdiction:
                    return true;
                default:
                    return false;
            }
        }
    }
}

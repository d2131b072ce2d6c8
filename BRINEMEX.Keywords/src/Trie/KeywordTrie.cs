/*
 * Wraps a root node into a keyword trie and provides building, lookup and sub-trie extraction over
 * ..-separated keys. Every operation first splits the key with Tokenize. Add then walks or creates
 * nodes through AddChild, while Lookup feeds the tokens one at a time through LookupTerm and
 * replaces the current node set at each step. Select and SelectMatch run Lookup and rebuild each
 * hit's path in a fresh trie, merging shared prefixes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Diagnostics;

namespace BRINEMEX.Keywords.Trie
{
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    public class KeywordTrie<TValue> where TValue : class
    {
        public BaseTrieNode<TValue> Root
        {
            get { return _Root; }
        }

        public int Depth 
        {
            get
            {
                return this.Root.Depth;
            }
        }

        /// <summary>
        /// A key with no tokens lands on the root, which discards the value, and a key cut short by
        /// AddChild stores the value on the last accepted node.
        /// </summary>
        public BaseTrieNode<TValue> Add(string key, TValue value)
        {
            var node = this.Root.AddChild(key);
            node.AddValue(value);
            return node;
        }

        /// <summary>
        /// Copies each hit with its full path into a new trie. Shared prefixes merge, but an
        /// ancestor on several hits' paths gets its values added once per hit, so values can
        /// repeat.
        /// </summary>
        public KeywordTrie<TValue> Select(string key)
        {
            var tree = new KeywordTrie<TValue>();
            if (!string.IsNullOrWhiteSpace(key))
            {
                foreach (var node in this.Lookup(key))
                {
                    var current = tree.Root;
                    foreach (var child in node.FullPath)
                    {
                        current = current.AddChild(child.Key);
                        child.Values.ToList().ForEach(x => current.AddValue(x));
                    }
                }
            }
            return tree;
        }

        /// <summary>
        /// Works like Select, but each copy begins at the first node that matches a query token,
        /// and matched nodes take the key TryMatch returns. Example: with foo..E5 stored, the query
        /// foo..E0 copies foo..E5, and with foo..E0 stored, foo..E5 also copies foo..E5. Values are
        /// copied only if valueTransform does it.
        /// </summary>
        public KeywordTrie<TValue> SelectMatch(string key, Action<BaseTrieNode<TValue>, BaseTrieNode<TValue>> valueTransform)
        {
            var tree = new KeywordTrie<TValue>();
            if (valueTransform == null)
            {
                valueTransform = new Action<BaseTrieNode<TValue>, BaseTrieNode<TValue>>((n1, n2) => { });
            }
            var keywords = KeywordTrie.Tokenize(key).ToArray();
            if (keywords.Any())
            {
                foreach (var node in this.Lookup(key))
                {
                    var index = 0;
                    var current = tree.Root;
                    foreach (var child in node.FullPath)
                    {
                        string child_key = null;
                        // Tokens are used up in path order; nodes before the first matched token
                        // are left out, and later unmatched nodes are kept with their own key.
                        if (index < keywords.Length && child.TryMatch(keywords[index], out child_key))
                        {
                            index++;
                            current = current.AddChild(child_key);
                            valueTransform(child, current);
                        }
                        else
                        {
                            if (index > 0)
                            {
                                current = current.AddChild(child.Key);
                                valueTransform(child, current);
                            }
                        }
                    }
                }
            }
            return tree;
        }

        /// <summary>
        /// Tokens are applied left to right to the whole node set, stopping once the set is empty.
        /// Nodes are not de-duplicated, so a node reached by several routes can appear more than
        /// once. A non-blank key with no tokens, such as "..", returns the root.
        /// </summary>
        public IEnumerable<BaseTrieNode<TValue>> Lookup(string key)
        {
            if (!string.IsNullOrWhiteSpace(key))
            {
                var terms = KeywordTrie.Tokenize(key).ToArray();
                var nodes = new[] { this.Root };
                for (int i = 0; i < terms.Length && nodes.Length > 0; i++)
                {
                    nodes = nodes.SelectMany(x => x.LookupTerm(terms[i])).ToArray();
                }
                return nodes;
            }
            else
            {
                return Enumerable.Empty<BaseTrieNode<TValue>>();
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DebuggerDisplay
        {
            get
            {
                return string.Format("{0} nodes", Root.Descendants.Count());
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly BaseTrieNode<TValue> _Root = new RootTrieNode<TValue>();
    }

    public class KeywordTrie : KeywordTrie<object>
    {
        private const char Dot = '.';

        /// <summary>
        /// Tokenize splits on this, and FlatTrieWriter joins paths with it.
        /// </summary>
        public static readonly string DefaultSeparator = string.Format("{0}{1}", Dot, Dot);

        public BaseTrieNode<object> Add(string key)
        {
            return (Add(key, null));
        }

        public static KeywordTrie Parse(string key)
        {
            var t = new KeywordTrie();
            if(key != null)
            {
                t.Root.AddChild(key);
            }
            return t;
        }

        /// <summary>
        /// Builds a throwaway trie and returns the nodes along the path the key creates; a null or
        /// token-less key gives just the root.
        /// </summary>
        public static IEnumerable<BaseTrieNode<object>> ParseToNodes(string key)
        {
            var t = new KeywordTrie();
            return (t.Root.AddChild(key) ?? t.Root).FullPath;
        }

        public static IEnumerable<BaseTrieNode<TValue>> ParseToNodes<TValue>(string key) where TValue : class
        {
            var t = new KeywordTrie<TValue>();
            return (t.Root.AddChild(key) ?? t.Root).FullPath;
        }

        public static IEnumerable<string> Tokenize(string key)
        {
            if (key != null)
            {
                using (StringReader reader = new StringReader(key))
                {
                    foreach (var token in Tokenize(reader))
                    {
                        yield return token;
                    }
                }
            }
        }

        /// <summary>
        /// Splits on runs of two or more dots. A single dot stays inside its token, and dots beyond
        /// the second end up at the end of the token before the split. Examples: a..b gives a and
        /// b, a.b gives a.b, a...b gives a. and b, and a trailing single dot is kept. Empty tokens
        /// are never yielded. Reading stops at the end of input or at a NUL character.
        /// </summary>
        private static IEnumerable<string> Tokenize(StringReader reader)
        {
            while (reader != null && reader.Peek() > 0)
            {
                StringBuilder token = new StringBuilder();
                int dots = 0;

                int i = reader.Peek();
                while (i > 0)
                {
                    char c = (char)i;
                    if (c == Dot)
                    {
                        if (++dots > 2)
                        {
                            token.Append(c);
                        }
                    }
                    else
                    {
                        // The character after a separator is left unread, so it starts the next
                        // token.
                        if (dots >= 2)
                        {
                            break;
                        }
                        else if (dots == 1)
                        {
                            token.Append(Dot);
                        }
                        dots = 0;
                        token.Append(c);
                    }
                    reader.Read();
                    i = reader.Peek();
                }
                // Adds back a single dot held at the end of input.
                if (token.Length > 0 && dots < 2)
                {
                    while (dots-- > 0)
                    {
                        token.Append(Dot);
                    }
                }
                if(token.Length > 0)
                {
                    yield return token.ToString();
                }
            }
        }

        /// <summary>
        /// Keyword and root types have no default key and give null.
        /// </summary>
        public static string DefaultKey(TrieNodeTermType termType)
        {
            switch (termType)
            {
                case TrieNodeTermType.Applicant:
                    return ApplicantTrieNode.DefaultKey;
                case TrieNodeTermType.KeywordEnum:
                    return EnumTrieNode.DefaultKey;
                case TrieNodeTermType.Instance:
                    return InstanceTrieNode.DefaultKey;
                case TrieNodeTermType.Jurisdiction:
                    return JurisdictionTrieNode.DefaultKey;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Uses the type's default key whenever that type's MakeKey gives null; e.g. Instance with
        /// "3" gives I3, and with "x" or the int 3 gives I0. Keyword and other types use the term
        /// when it is a string, else null.
        /// </summary>
        public static string MakeKey(TrieNodeTermType termType, object term)
        {
            string key = null;
            switch (termType)
            {
                case TrieNodeTermType.Applicant:
                    key = ApplicantTrieNode.MakeKey(term) ?? ApplicantTrieNode.DefaultKey;
                    break;
                case TrieNodeTermType.KeywordEnum:
                    key = EnumTrieNode.MakeKey(term) ?? EnumTrieNode.DefaultKey;
                    break;
                case TrieNodeTermType.Instance:
                    key = InstanceTrieNode.MakeKey(term) ?? InstanceTrieNode.DefaultKey;
                    break;
                case TrieNodeTermType.Jurisdiction:
                    key = JurisdictionTrieNode.MakeKey(term) ?? JurisdictionTrieNode.DefaultKey;
                    break;
                default:
                    key = term as string;
                    break;
            }
            return key;
        }
    }
}

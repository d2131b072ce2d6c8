/*
 * Declares a trie whose paths are sequences of TKey and whose nodes hold TValue entries. Nodes
 * know their parent and children and can add a child, a whole path or a value. Each of these
 * returns a node, so calls can chain. Searches come in a single-node form and a many-node form.
 * The trie exposes its root and the key comparer it uses.
 */
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces.Library
{
    /// <summary>
    /// Byte-backed marker telling the root, inner nodes and leaves apart.
    /// </summary>
    public enum SearchTrieNodeType : byte
    {
        Root = 0,
        Node = 1,
        Leaf = 2
    }

    public interface ISearchTrieNode<TKey, TValue>
    {
        TKey Key { get; }
        SearchTrieNodeType NodeType { get; }

        ISearchTrieNode<TKey, TValue> Parent { get; }
        IEnumerable<ISearchTrieNode<TKey, TValue>> Children { get; }

        ISearchTrieNode<TKey, TValue> AddChild(TKey key);
        ISearchTrieNode<TKey, TValue> GetChild(TKey key);
        ISearchTrieNode<TKey, TValue> AddPath(IEnumerable<TKey> path);

        IEnumerable<TValue> Values { get; }

        ISearchTrieNode<TKey, TValue> AddValue(TValue value);

        ISearchTrieNode<TKey, TValue> SearchSinglePath(IEnumerable<TKey> path);
        IEnumerable<ISearchTrieNode<TKey, TValue>> SearchPath(IEnumerable<TKey> path);
    }

    public interface ISearchTrie<TKey,TValue>
    {
        ISearchTrieNode<TKey, TValue> Root { get; }

        ISearchTrieNode<TKey, TValue> AddPath(IEnumerable<TKey> path);

        ISearchTrieNode<TKey, TValue> SearchSinglePath(IEnumerable<TKey> path);
        IEnumerable<ISearchTrieNode<TKey, TValue>> SearchPath(IEnumerable<TKey> path);

        IEqualityComparer<TKey> KeyComparer { get; }
    }
}

/*
 * Writes a subtree in pre-order, one line per node holding its full path joined with the ..
 * separator. Each path line can be followed by a line from a serializer, which receives the node
 * itself. The static overloads create a writer and dispose it after one pass. Disposing only drops
 * the reference and leaves the TextWriter open for the caller.
 */
using System;
using System.IO;
using System.Linq;
using BRINEMEX.Keywords.TXT;

namespace BRINEMEX.Keywords.Trie
{
    public class FlatTrieWriter<TValue> : IDisposable where TValue : class
    {
        public FlatTrieWriter(TextWriter writer, Func<BaseTrieNode<TValue>, string> valueSerializer)
        {
            Writer = writer;
            _ValueSerializer = valueSerializer;
        }

        public static void Write(TextWriter writer, KeywordTrie<TValue> trie, Func<BaseTrieNode<TValue>, string> valueSerializer = null)
        {
            if (trie != null)
            {
                Write(writer, trie.Root, valueSerializer);
            }
        }

        public static void Write(TextWriter writer, BaseTrieNode<TValue> node, Func<BaseTrieNode<TValue>, string> valueSerializer = null)
        {
            if (node != null)
            {
                using (var ttw = new FlatTrieWriter<TValue>(writer, valueSerializer))
                {
                    ttw.Write(node);
                }
            }
        }

        public void Write(BaseTrieNode<TValue> node)
        {
            if (node != null)
            {
                // The root's key is null, so string.Join turns its path into an empty line.
                Writer.WriteLine(string.Join(KeywordTrie.DefaultSeparator, node.FullPath.Select(x => x.Key)));
                if (_ValueSerializer != null)
                {
                    Writer.WriteLine(_ValueSerializer(node));
                }
                foreach (var child in node.Children)
                {
                    this.Write(child);
                }
            }
        }

        public void Dispose()
        {
            // After this, Write on a non-null node throws, because Writer is null.
            Writer = null;
        }

        private TextWriter Writer { get; set; }
        private readonly Func<BaseTrieNode<TValue>, string> _ValueSerializer;
    }
}

/*
 * Writes a subtree as an indented outline: each node's key on its own line, then its serialized
 * values, then its children one level deeper, with the indent restored after each subtree.
 * Disposing only drops the wrapper reference and leaves the caller's TextWriter open.
 */
using System;
using System.IO;
using System.Linq;
using BRINEMEX.Keywords.TXT;

namespace BRINEMEX.Keywords.Trie
{
    public class TrieWriter<TValue> : IDisposable where TValue : class
    {
        public TrieWriter(TextWriter writer, Func<TValue, string> valueSerializer)
        {
            Writer = new IndentedTextWriter(writer);
            // Without a serializer, values are skipped and only keys are written.
            if (valueSerializer != null)
            {
                _ValueSerializer = valueSerializer;
            }
        }

        public static void Write(TextWriter writer, KeywordTrie<TValue> trie, Func<TValue,string> valueSerializer = null)
        {
            if (trie != null)
            {
                using (var ttw = new TrieWriter<TValue>(writer, valueSerializer))
                {
                    ttw.Write(trie.Root);
                }
            }
        }

        public void Write(BaseTrieNode<TValue> node)
        {
            Writer.WriteLine(node.Key);
            Writer.Indent();

            if (_ValueSerializer != null)
            {
                node.Values.ToList().ForEach(v => Writer.WriteLine(_ValueSerializer(v)));
            }

            foreach (var child in node.Children)
            {
                this.Write(child);
            }
            Writer.Unindent();
        }

        public void Dispose()
        {
            Writer = null;
        }

        private IndentedTextWriter Writer { get; set; }
        private Func<TValue, string> _ValueSerializer;
    }
}

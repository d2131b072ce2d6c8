/*
 * Extension helpers for reading one numeric part of a structure item's identifier and for building
 * paths in a keyword trie. The trie helpers each add one child whose key is made from an enum
 * number, a group number plus key, or a plain keyword, and return that child. When an input is
 * missing they return the parent unchanged, so chained calls skip that level instead of failing.
 */
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Keywords.Trie;

namespace BRINEMEX.Factory.DDMFactoryExtensions
{
    public static class Extensions
    {
        /// <summary>
        /// A null item gives null for every part. The Instance part is read straight from
        /// ID.Instance, and every other part goes through IDT.GetVal.
        /// </summary>
        public static int? GetIntID(this IStructureItem item, PartKey partKey)
        {
            if (partKey != PartKey.Instance)
            {
                if (item == null)
                    return null;
                return (int?)IDT.GetVal(item.ID, partKey);
            }
            // The null-conditional read turns a null item into a null instance, which the next
            // line returns as null.
            short? instance = item?.ID.Instance;
            if(!instance.HasValue) return null;
            return instance;
        }

        public static void AddDistinctValue<TValue>(this BaseTrieNode<TValue> node, TValue value) where TValue : class
        {
            // Adds the value only when it is not already in Values, so repeated calls with one
            // value keep a single copy. A null node is ignored.
            if (node != null && !node.Values.Contains(value))
                node.AddValue(value);
        }

        public static BaseTrieNode<TValue> AddEnumChild<TValue>(this BaseTrieNode<TValue> parent, int? e) where TValue : class
        {
            // The key is "E" followed by the number, e.g. 5 gives "E5".
            if (parent != null && e.HasValue)
                return parent.AddChild($"E{e.Value}");
            return parent;
        }

        public static BaseTrieNode<TValue> AddGroupChild<TValue>(this BaseTrieNode<TValue> parent, int? g, string key) where TValue : class
        {
            // The key joins group and keyword, e.g. g = 2 and key "abc" give "G2_abc". A missing
            // group or a null key skips the level.
            if (parent != null && g.HasValue && key != null)
                return parent.AddChild($"G{g.Value}_{key}");
            return parent;
        }

        public static BaseTrieNode<TValue> AddKeywordChild<TValue>(this BaseTrieNode<TValue> parent, string key) where TValue : class
        {
            // The key is used as given. A null parent stays null, so later chained calls also do
            // nothing.
            if (parent != null)
                return parent.AddChild(key);
            return parent;
        }
    }
}

/*
 * A dictionary view limited to those keywords of a base dictionary that pass a filter. Create
 * applies the filter, and the constructor copies the matching keywords into a list. Keywords then
 * returns that fixed list instead of the base sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.KLinq
{
    public class KDictionarySubset : KDictionary
    {
        protected readonly IList<IKeywordDefinition> _KeywordSubset;

        protected KDictionarySubset(KDictionary baseDictionary,
            IEnumerable<IKeywordDefinition> collection)
            : base(baseDictionary)
        {
            // Building the list enumerates the lazy Where from Create exactly once, so the filter
            // is not run again on each read of Keywords.
            _KeywordSubset = new List<IKeywordDefinition>(collection);
        }

        public static KDictionarySubset Create(KDictionary baseDictionary,
            Func<IKeywordDefinition, bool> keywordFilter)
        {
            return new KDictionarySubset(baseDictionary,
                baseDictionary.Keywords.Where(keywordFilter));
        }

        public override IEnumerable<IKeywordDefinition> Keywords
        {
            get { return _KeywordSubset; }
        }

    }
}

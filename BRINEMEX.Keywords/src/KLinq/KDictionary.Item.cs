/*
 * Abstract base for items owned by a keyword dictionary. The constructor rejects a null
 * dictionary, so Dictionary is always set for derived items.
 */
using System;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.KLinq
{
    public abstract class KDictionaryItem : KObject
    {
        protected KDictionaryItem(IKeywordDictionary dictionary)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException();
            }
            Dictionary = dictionary;
        }

        /// <summary>
        /// Only this class can assign the setter, and only the constructor does, after the null
        /// check.
        /// </summary>
        public IKeywordDictionary Dictionary { get; private set; }
    }
}

/*
 * Loads a keyword dictionary from a file path. When the file is absent or loading yields null, it
 * falls back to the shared empty dictionary for the context derived from the path.
 */
using System.Collections.Generic;

using System.IO;
using BRINEMEX.Infrastructure.Keywords;

using BRINEMEX.Keywords.KLinq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Keywords.Binary;


namespace BRINEMEX.Keywords.Dictionary
{
    public class KeywordDictionaryBuilder
    {
        public static IKeywordDictionary LoadDictionary(string path)
        {
            IKeywordDictionary result = null;
            if (File.Exists(path) == true)
            {
                result = KDictionary.Load(path);
            }
            return result ?? KeywordDictionaryNull.GetNullInstance(KDictionary.GetContextFromPath(path));
        }
    }
}

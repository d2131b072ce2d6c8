/*
 * Thrown when a keyword cannot be found. The message is formatted from the keyword name, which
 * KeywordName also exposes to callers.
 */
using System;

namespace BRINEMEX.Keywords.Exceptions
{
    public class KeywordNotFoundException : Exception
    {
        private const string ResourceKeywordNotFoundException = "Keyword '{0}' was not found.";

        internal KeywordNotFoundException(string keywordName)
            : base(string.Format(KeywordNotFoundException.ResourceKeywordNotFoundException, keywordName))
        {
            this.KeywordName = keywordName;
        }

        public string KeywordName
        {
            get;
            private set;
        }
    }
}

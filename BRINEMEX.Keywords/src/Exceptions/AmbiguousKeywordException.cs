/*
 * Thrown when a keyword expression is used in a context that allows only one value. The message
 * embeds the expression, and KeywordName keeps it for callers.
 */
using System;

namespace BRINEMEX.Keywords.Exceptions
{
    class AmbiguousKeywordException:Exception
    {
        private const string ResourceKAmbiguousKeywordException = "The keyword expression '{0}' was used in a context that does not support multiple values.";

        internal AmbiguousKeywordException(string keywordName)
            : base(string.Format(AmbiguousKeywordException.ResourceKAmbiguousKeywordException, keywordName))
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

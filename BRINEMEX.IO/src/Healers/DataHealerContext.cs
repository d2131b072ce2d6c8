/*
 * Holds named values that healing rules can share while a heal runs, exposed through a string
 * indexer and through enumeration of the stored pairs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Healers
{
    public class DataHealerContext : IDataHealerContext
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly IDictionary<string, object> _Variables 
            = new Dictionary<String, object>();

        public object this[string key] 
        {
            get 
            {
                object variable = null;
                // A missing key reads as null, so it cannot be told apart from a key stored with a
                // null value.
                if (! _Variables.TryGetValue(key, out variable))
                    return null;
                return variable;
            }
            set 
            {
                // Assigning adds the key or replaces its earlier value.
                _Variables[key] = value;
            }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _Variables.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _Variables.GetEnumerator();
        }
    }
}

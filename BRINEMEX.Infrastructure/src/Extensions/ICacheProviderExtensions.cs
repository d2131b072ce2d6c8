/*
 * Adds typed reads and a get-or-create helper over ICacheProvider. GetOrAdd checks the cache, then
 * locks on a per-key object and checks again, so concurrent callers for the same key do not all
 * run the generator.
 */
using System;
using System.Collections.Concurrent;

using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure.Extensions
{
    public static class ICacheProviderExtensions
    {
        /// <summary>
        /// Holds one lock object per cache ID for the life of the process; entries are never
        /// removed.
        /// </summary>
        private static readonly ConcurrentDictionary<String, Object> _NamedLocks = new ConcurrentDictionary<String, object>();

        public static T Get<T>(this ICacheProvider cacheProvider, String cacheID) where T : class
        {
            // A null provider, a missing entry or an entry of the wrong type all give null,
            // because as T hides a type mismatch.
            return (cacheProvider?.GetObject(cacheID)) as T;
        }

        public static T GetOrAdd<T>(this ICacheProvider cacheProvider, String cacheID, Func<T> generator) where T : class
        {
            T item = null;

            if ((cacheProvider != null) && (!cacheProvider.TryGet<T>(cacheID, out item)))
            {
                lock (AcquireLock(cacheID))
                {
                    if (!cacheProvider.TryGet<T>(cacheID, out item))
                    {
                        item = generator();

                        // A null result is not stored, so the next call for that key runs the
                        // generator again.
                        if (item != null)
                        {
                            cacheProvider.AddObject(cacheID, item);
                        }
                    }
                }
            }

            return item;
        }

        public static Boolean TryGet<T>(this ICacheProvider cacheProvider, String cacheID, out T value) where T : class
        {
            value = cacheProvider.Get<T>(cacheID);

            return (value != null);
        }


        #region - Helper Methods -

        private static Object AcquireLock(String key)
        {
            return _NamedLocks.GetOrAdd(key, _ => new Object());
        }

        #endregion
    }
}

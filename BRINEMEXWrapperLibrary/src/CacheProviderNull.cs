/*
 * A cache that stores nothing: adds and removals do nothing, Exists always returns false and
 * GetObject always returns null.
 */
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEXWrapperLibrary
{
    public sealed class CacheProviderNull : ICacheProvider
    {
        public void AddObject(string cacheID, object obj)
        {
        }

        public bool Exists(string cacheID, System.Type type)
        {
            return false;
        }

        public object GetObject(string cacheID)
        {
            return null;
        }

        public void RemoveObject(string cacheID)
        {
        }
    }
}

using System;
using System.Collections.Concurrent;
using BRINEMEX.Infrastructure.Interfaces;

namespace Modules.WinContext
{
    /// <summary>
    /// An in-memory cache for the life of the process: entries are kept by their key until removed
    /// or replaced, and are shared by every thread.
    /// </summary>
    public class CacheProvider : ICacheProvider
    {
        private readonly ConcurrentDictionary<string, object> _Items = new ConcurrentDictionary<string, object>();

        public bool Exists(string cacheID, Type type)
        {
            return _Items.TryGetValue(cacheID, out var obj) && type.IsInstanceOfType(obj);
        }

        public void AddObject(string cacheID, object obj)
        {
            _Items[cacheID] = obj;
        }

        public object GetObject(string cacheID)
        {
            return _Items.TryGetValue(cacheID, out var obj) ? obj : null;
        }

        public void RemoveObject(string cacheID)
        {
            _Items.TryRemove(cacheID, out _);
        }
    }
}

/*
 * Keyed object cache: existence is checked by string ID together with an expected Type, and
 * objects are added, fetched or removed by ID.
 */
namespace BRINEMEX.Infrastructure.Interfaces {
    using System;
    using System.Reflection;

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface ICacheProvider {
        bool Exists(string cacheID, Type type);
        void AddObject(string cacheID, object obj);
        object GetObject(string cacheID);
        void RemoveObject(string cacheID);
    }
}

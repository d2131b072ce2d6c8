/*
 * Resolves service instances by type, with or without a key, in both object and generic forms, and
 * returns all instances of a type.
 */
using System;
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces.Misc
{
    public interface IServiceLocator
    {
        object GetInstance(Type serviceType);
        object GetInstance(Type serviceType, string key);
        T GetInstance<T>();
        T GetInstance<T>(string key);

        IEnumerable<object> GetAllInstances(Type serviceType);
        IEnumerable<T> GetAllInstances<T>();
    }
}

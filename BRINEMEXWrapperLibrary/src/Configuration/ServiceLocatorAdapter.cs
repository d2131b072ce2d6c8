/*
 * Lets code written against the BRINEMEX service locator interface resolve services from a Common
 * Service Locator, which the adapter keeps for its whole lifetime.
 */
using System;
using System.Collections.Generic;
using CommonServiceLocator;

namespace BRINEMEXWrapperLibrary.Configuration
{
    /// <summary>
    /// Adapts the Common Service Locator to the BRINEMEX service locator interface by forwarding every
    /// call unchanged.
    /// </summary>
    public class ServiceLocatorAdapter : BRINEMEX.Infrastructure.Interfaces.Misc.IServiceLocator
    {
        private readonly IServiceLocator _Locator;

        public ServiceLocatorAdapter(IServiceLocator locator)
        {
            // Rejecting null here lets every member use the locator without a check.
            _Locator = locator ?? throw new ArgumentNullException("locator");
        }

        public IEnumerable<object> GetAllInstances(Type serviceType)
        {
            return _Locator.GetAllInstances(serviceType);
        }

        public IEnumerable<T> GetAllInstances<T>()
        {
            return _Locator.GetAllInstances<T>();
        }

        public object GetInstance(Type serviceType)
        {
            return _Locator.GetInstance(serviceType);
        }

        /// <summary>
        /// The key is passed through untouched, and any exception the wrapped locator raises for a
        /// missing registration reaches the caller.
        /// </summary>
        public object GetInstance(Type serviceType, string key)
        {
            return _Locator.GetInstance(serviceType, key);
        }

        public T GetInstance<T>()
        {
            return _Locator.GetInstance<T>();
        }

        public T GetInstance<T>(string key)
        {
            return _Locator.GetInstance<T>(key);
        }
    }
}

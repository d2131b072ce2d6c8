using System;
using System.Collections.Generic;
using CommonServiceLocator;
using Unity;

namespace BRINEMEXWrapperLibrary.Configuration
{
    /// <summary>
    /// The Common Service Locator over a Unity container (Unity 5 ships no such adapter): a lookup
    /// by type and name resolves from the container, a lookup of all instances gives the named
    /// registrations of the type.
    /// </summary>
    public class UnityServiceLocator : ServiceLocatorImplBase
    {
        private readonly IUnityContainer _Container;

        public UnityServiceLocator(IUnityContainer container)
        {
            _Container = container ?? throw new ArgumentNullException(nameof(container));
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return _Container.Resolve(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return _Container.ResolveAll(serviceType);
        }
    }
}

/*
 * Resolves services from a CommonServiceLocator IServiceLocator without letting failures escape. A
 * null locator, or any exception thrown by GetInstance (for example a missing registration), gives
 * null. Callers therefore check the result instead of catching.
 */
using CommonServiceLocator;

namespace MelvaBex.CATax.Library.Client.Core.Extensions
{
    public static class ServiceLocatorExtensions
    {
        public static TService GetInstanceSafe<TService>(this IServiceLocator locator) where TService : class
        {
            TService service = null;

            try
            {
                service = locator?.GetInstance<TService>();
            }
            catch { }

            return service;
        }
        public static TService GetInstanceSafe<TService>(this IServiceLocator locator, string key) where TService : class
        {
            TService service = null;

            try
            {
                service = locator?.GetInstance<TService>(key);
            }
            catch { }

            return service;
        }
    }
}

/*
 * Resolves services without throwing, returning null when the locator is null or resolution fails.
 */
using CommonServiceLocator;

namespace BRINEMEXWrapperLibrary.Extensions
{
    static class ServiceLocatorExtensions
    {
        public static T GetInstanceSafe<T>(this IServiceLocator serviceLocator) where T : class
        {
            T result = null;
            if(serviceLocator != null)
            {
                // Every exception is swallowed, so a missing registration and a null locator look
                // the same to the caller: both give null.
                try
                {
                    result = serviceLocator.GetInstance<T>();
                }
                catch { }
            }
            return result;
        }

        public static T GetInstanceSafe<T>(this IServiceLocator serviceLocator, string key) where T : class
        {
            T result = null;
            if(serviceLocator != null)
            {
                try
                {
                    // The keyed form behaves the same way for the named registration.
                    result = serviceLocator.GetInstance<T>(key);
                }
                catch { }
            }
            return result;
        }
    }
}

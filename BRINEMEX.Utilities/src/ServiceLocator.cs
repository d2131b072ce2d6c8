/*
 * Keeps one static IServiceLocator that SetLocatorProvider replaces and Current exposes to every
 * caller.
 */
using BRINEMEX.Infrastructure.Interfaces.Misc;

namespace BRINEMEX.Utilities
{
  public static class ServiceLocator
    {
        public static IServiceLocator Current { get; private set; }

        public static bool IsLocationProviderSet { get; private set; }

        public static void SetLocatorProvider(IServiceLocator newProvider)
        {
            // Becomes true even when newProvider is null.
            IsLocationProviderSet = true;
            Current = newProvider;
        }
    }
}

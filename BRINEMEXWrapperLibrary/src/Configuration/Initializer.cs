/*
 * Performs the library's one-time setup on first demand: calling ThrowIfIncomplete forces a lazily
 * evaluated flag whose factory sets shared configuration values, then tracing, then Unity, and
 * yields true only if all three finish without throwing. The result is cached, so after a failure
 * every later call throws InvalidOperationException without retrying setup.
 */
using System;
using System.IO;
using System.Reflection;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Utilities.Tools;
using BRINEMEXWrapperLibrary.PInvoke;

namespace BRINEMEXWrapperLibrary.Configuration
{
    public static class Initializer
    {
        public static void ThrowIfIncomplete()
        {
            if(!_Initialized.Value)
            {
                throw new InvalidOperationException(nameof(BRINEMEXWrapperLibrary) + "." + nameof(Initializer));
            }
        }

        private static Lazy<bool> _Initialized = new Lazy<bool>(() =>
        {
            try
            {
                ConfigValuesConfig.Configure();
                // Configure does nothing itself, but calling it guarantees the static constructor
                // has run, which sets up tracing when TRACE is defined.
                TraceConfig.Configure();
                UnityConfiguration.Configure();
                return true;
            }
            catch (Exception) {}
            return false;
        });
    }

    static internal class ConfigValuesConfig
    {
        public static void Configure()
        {
            var configValues = BRINEMEX.Infrastructure.ConfigValues.Instance;
            var builder = new UriBuilder(Assembly.GetExecutingAssembly().Location);
            configValues.RootPath = Path.GetDirectoryName(Uri.UnescapeDataString(builder.Path));
            configValues.TempPath = Path.GetTempPath();
            configValues.ContentString = "<CONTENT_STRING>";

            Boolean lbEFILEMode;
            DtwUtil.GetLanraNoInternalConfig("EfileTestMode", out lbEFILEMode);
            configValues.EfileTestMode = lbEFILEMode;
        }
    } // static class ConfigValuesConfig
}

using System;
using System.Windows;

namespace DTWebViewApp
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// OnStartup is overridden without calling the base, so the Startup event never fires.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            if(e.Args.Length > 0)
            {
                var url = e.Args[0];
                // A relative or malformed first argument is ignored and the default address is
                // kept.
                if (Uri.TryCreate(url, UriKind.Absolute, out var parsed))
                    ConfigValues.InitialUri = parsed;
            }
        }
    }
    public static class ConfigValues
    {
        public static Uri InitialUri =
            new Uri("https://www.portal.example/");
    }
}

using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using Xunit;

namespace Program.Tests.DTWebViewApp
{
    /// <summary>
    /// DTWebViewApp is built only (WPF does not run under Mono): its compiled pages are read from the built exe.
    /// </summary>
    public class DTWebViewAppTests
    {
        [Fact]
        public void The_page_StartupUri_names_is_compiled_where_it_looks()
        {
            var app = Path.Combine(Shared.Root, "DTWebViewApp");
            var startup = (string)XDocument.Load(Path.Combine(app, "src", "App.xaml")).Root.Attribute("StartupUri");

            var exe = Assembly.ReflectionOnlyLoadFrom(Path.Combine(app, "bin", "Debug", "net48", "DTWebViewApp.exe"));
            using (var reader = new ResourceReader(exe.GetManifestResourceStream("DTWebViewApp.g.resources")))
            {
                var names = reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToList();
                Assert.Contains(Path.ChangeExtension(startup, ".baml").ToLowerInvariant(), names);
            }
        }
    }
}

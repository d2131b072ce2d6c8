/*
 * Reads one named entry from a zip archive at a fixed relative path and returns its text.
 */
namespace Modules.WinContext
{
    using System.IO;
    using Ionic.Zip;

    public static class HelpContent
    {
        public static string GetMiniHelpHtml(string page)
        {
            MemoryStream memory = new MemoryStream();

            ZipFile.Read(@"..\..\Assets\Help CHM\ubxkbE.zip")[page]
                .OpenReader().CopyTo(memory);

            // Rewinds, since the copy leaves the position at the end.
            memory.Position = 0;

            return new StreamReader(memory).ReadToEnd();
        }
    }
}

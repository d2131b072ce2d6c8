using System;
using System.Windows.Forms;
using BRINEMEX.Infrastructure.Enums;

namespace BralaRia.Forms
{
    internal static class Program
    {
        /// <summary>
        /// BralaRia.exe [/E|/F]: the client-letter editor, in English or French; with no argument
        /// the saved language.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            var command = args.Length > 0 ? args[0].Replace("/", "").Trim().ToUpper() : string.Empty;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new DTClientLettre(command == "F" ? LanguageEnum.Français : command == "E" ? LanguageEnum.English : default(LanguageEnum)));
        }
    }
}

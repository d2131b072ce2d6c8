/*
 * Starts the application as a single instance and hands it the first command-line argument. The
 * argument has its slashes removed and is trimmed and upper-cased, so '/f' becomes 'F', which also
 * picks the French text of the fallback error box.
 */
using FennoLix.Utiles;
using FennoLix.Warnings;
using System;
using System.Windows.Forms;

namespace FennoLix.Forms
{
    internal static class Program
    {
        /// <summary>The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            string str = string.Empty;
            if (args.Length > 0)
                str = args[0].Replace("/", string.Empty).Trim().ToUpper();
            try
            {
                // A named mutex owned by the first instance; a later launch sees createdNew false
                // and only shows a warning.
                var mutex = new System.Threading.Mutex(true, "FennoLix", out bool createdNew);
                if (!createdNew)
                {
                    Avertissement.W15_ProgramAlreadyRunning(str);
                    return;
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new MainForm(str));
                // Keeps the mutex reachable until Run returns, so it is not collected and released
                // while the form is open.
                GC.KeepAlive(mutex);
            }
            catch (Exception)
            {
                string title = string.Empty;
                string msg = string.Empty;
                if (str == "F")
                {
                    title = "Erreur";
                    msg = "Une erreur inconnue s'est produite.\n\n";
                }
                else
                {
                    title = "Error";
                    msg = "An unknown error has occurred.\n\n";
                }
                MessageBox.Show(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}

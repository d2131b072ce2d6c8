/*
 * Starts the Windows Forms application with an optional first argument, normalised into a command
 * that goes to MainForm and also picks French or English for the fallback error box. A named mutex
 * stops a second launch from running its own window; that launch hands a MainForm to the
 * already-running notice instead. Any exception that escapes the run ends in a generic error
 * message.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using SynoTec.Warnings;

namespace SynoTec.Forms
{
    internal static class Program
    {
        /// <summary>
        /// Point d'entrée principal de l'application.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // Every slash, outer space and lower case letter is removed, so "/f " becomes "F";
            // with no argument the command stays empty.
            var command = string.Empty;
            // Validate arguments 
            if (args.Length > 0)
                command = args[0].Replace("/", "").Trim().ToUpper();

            // for one instance running only
            Mutex m = new Mutex(true, "DTMaximport", out var result);


            // result is true only when this call created the named mutex, so no other instance
            // holds it.
            if (!result)
            {
                Avertissement.Alreadyrunning(new MainForm(command));
            }
            else
            {
                try
                {
                    switch (args.Length) {
                        case 0: 
                            Application.EnableVisualStyles();
                            Application.SetCompatibleTextRenderingDefault(false);
                            Application.Run(new MainForm(string.Empty));
                            break;
                        case 1:
                            // If running with the command throws, the form is started again with
                            // an empty command; an exception from that second run reaches the
                            // outer catch.
                            try
                            {
                                Application.EnableVisualStyles();
                                Application.SetCompatibleTextRenderingDefault(false);

                                Application.Run(new MainForm(command));
                            }
                            catch (Exception)
                            {
                                Application.EnableVisualStyles();
                                Application.SetCompatibleTextRenderingDefault(false);

                                Application.Run(new MainForm(string.Empty));
                            }
                            break;
                    }
                }
                catch (Exception)
                {
                    var titre = string.Empty;
                    var text = string.Empty;

                    // Only the exact command "F" gives the French text.
                    if (command == "F") 
                    {
                        titre = "Erreur";
                        text = "Une erreur inconnue s'est produite.\n\n";
                    }
                    else
                    {
                        titre = "Error";
                        text = "An unknown error has occurred.\n\n";
                    }
                    MessageBox.Show(text, titre, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // Keeps the mutex reachable until Main returns, so the name stays taken while the
                // form is open.
                GC.KeepAlive(m);
            }
        }
    }
}

namespace SynoTec.Gestion
{
    using SynoTec.Forms;
    using SynoTec.Utiles;
    using SynoTec.Warnings;
    using Microsoft.Win32;
    using System;
    using System.Diagnostics;
    using System.Windows.Forms;

    /// <summary>
    /// Wires MainForm's connection controls to the preferences and to the DT Max connection; one
    /// instance per form, since each construction subscribes the handlers again.
    /// </summary>
    class Evenements
    {
        #region private field
        private readonly MainForm f1;       // -- Reference to our main form
        private string datapath = string.Empty;
        #endregion

        #region method
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="f"></param>
        public Evenements(MainForm f)
        {
            this.f1 = f;
            SetEvenements();
        }
        /// <summary>
        /// list of events for textbox and combo box in MainForm
        /// </summary>
        private void SetEvenements()
        {
            // Each handler compares the new value with the stored preference first, so only a real
            // change drops the connection.
            this.f1.cboTaxYear.SelectedIndexChanged += new System.EventHandler(this.DTMAX_Taxyear);
            this.f1.cboModule.SelectedIndexChanged += new System.EventHandler(this.DTMAX_Module);
            this.f1.cboLangue.SelectedIndexChanged += new System.EventHandler(this.DTMAX_Langue);
            this.f1.txtUser.TextChanged += new System.EventHandler(this.DTMAX_User);
            this.f1.txtPwd.TextChanged += new System.EventHandler(this.DTMAX_Password);
            this.f1.txtSDKpwd.TextChanged += new System.EventHandler(this.DTMAX_SdkPswd);
            this.f1.txtDatabase.TextChanged += new System.EventHandler(this.DTMAX_Path);
            this.f1.bBrowseDatabase.Click += new System.EventHandler(this.DTMAX_BrowsePath);
            this.f1.btnLogin.Click += new System.EventHandler(this.DTMAX_Login);
        }
        /// <summary>
        /// DT Max event - change taxyear 
        /// 
        /// When taxyear changes, DT Max goes back to no client selected mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DTMAX_Taxyear(object sender, EventArgs e)
        {

            // Runs on every selection change; SelectedItem must be non-null here, or ToString
            // throws.
            int taxyear = Calculs.StringToInt(this.f1.cboTaxYear.SelectedItem.ToString());
            if (taxyear != this.f1.pref.taxyear)
            {
                // A tax year change also clears the client grid, not just the connection, because
                // the listed clients belong to the old year.
                this.Reset_All();
            }
            this.f1.pref.taxyear = taxyear;
        }
        /// <summary>
        /// DT Max event - change module
        /// 
        /// When module changes, DT Max goes back to no client selected mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DTMAX_Module(object sender, EventArgs e)
        {
            // SelectedIndex is zero-based while pref.module is one-based, so the index is compared
            // as SelectedIndex + 1, which the switch below stores.
            if (this.f1.pref.module != this.f1.cboModule.SelectedIndex + 1)
            {
                this.Reset_Connexion();
            }

            // -- Module = Index + 1
            switch (this.f1.cboModule.SelectedIndex)
            {
                // Index 0, -1 (nothing selected) and any other index all fall to module 1 through
                // the default branch.
                case 1:
                    this.f1.pref.module = 2;
                    break;
                case 2:
                    this.f1.pref.module = 3;
                    break;
                case 3:
                    this.f1.pref.module = 4;
                    break;
                default:
                    this.f1.pref.module = 1;
                    break;
            }
        }
        /// <summary>
        /// DT Max event - change language
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DTMAX_Langue(object sender, EventArgs e)
        {
            // Index 1 is French in both language item lists ("Français"/"French"), so this mapping
            // holds whatever the screen language.
            if (this.f1.cboLangue.SelectedIndex == 1)
            {
                this.f1.pref.language = 'F';
            }
            else
            {
                this.f1.pref.language = 'E';
            }
        }
        /// <summary>
        /// DT Max event - change username
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DTMAX_User(object sender, EventArgs e)
        {
            // TextChanged fires per keystroke, so typing a user name closes the connection on the
            // first changed character.
            if (this.f1.pref.user != this.f1.txtUser.Text)
            {
                this.Reset_Connexion();
            }
            this.f1.pref.user = this.f1.txtUser.Text;
        }
        /// <summary>
        /// DT Max event - change password
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DTMAX_Password(object sender, EventArgs e)
        {
            // The password is never stored in preferences, so there is nothing to compare with;
            // any edit drops the connection.
            this.Reset_Connexion();
        }
        /// <summary>
        /// DT Max event - change SDK password
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DTMAX_SdkPswd(object sender, EventArgs e)
        {
            if (this.f1.pref.sdkpswd != this.f1.txtSDKpwd.Text)
            {
                this.Reset_Connexion();
            }
            this.f1.pref.sdkpswd = this.f1.txtSDKpwd.Text;
        }
        /// <summary>
        /// DT Max event- change database location
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DTMAX_Path(object sender, EventArgs e)
        {
            // Typing a path or setting it from the browse dialog both land here, since assigning
            // txtDatabase.Text raises TextChanged.
            if (this.f1.pref.datapath != this.f1.txtDatabase.Text)
            {
                this.Reset_Connexion();
            }
            this.f1.pref.datapath = this.f1.txtDatabase.Text;
        }
        /// <summary>
        /// DT Max event - get database location
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DTMAX_BrowsePath(object sender, EventArgs e)
        {
            FolderBrowserDialog fb = new FolderBrowserDialog();

            // -- Adjust the information regarding the prog language
            fb.Description = this.f1.pref.program_langue == "F" ? "Sélectionner le dossier renfermant la base de données." : "Select folder containing the database.";

            if (fb.ShowDialog() == DialogResult.OK)
            {
                // datapath is only set by this dialog, so on the first browse it is empty and any
                // folder counts as a change when connected.
                if (this.f1.requete.isActive && this.datapath != fb.SelectedPath + "\\")
                {
                    this.Reset_All();
                }

                string search = fb.SelectedPath;
                // A trailing backslash is kept so that file names can be appended directly;
                // "C:\\Data" becomes "C:\\Data\\" and "C:\\" stays "C:\\".
                search = search.EndsWith("\\") ? search : (search += "\\");
                this.f1.txtDatabase.Text = search;
                this.datapath = search;
            }
        }

        /// <summary>
        /// DT Max event - login and search database
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DTMAX_Login(object sender, EventArgs e)
        {
            // -- Search for the communication module
            if (Registry.LocalMachine.OpenSubKey("SOFTWARE\\Classes\\DtMaxSdk.DtMaxCom") != null)
            {
                // The SDK's COM class must be registered under HKLM before Open can create a
                // session; without it the SDK is installed instead of logging in.
                this.f1.requete.Open();

                // -- Adjust the information regarding the prog language
                this.f1.language.Switch();
                // The language switch runs after Open so the login button shows
                // "Connected"/"Connecté" from the new isActive state.
                this.f1.IsActive();
            }
            else
            {
                // InstallSDK ends the program by calling Quit whether or not registration was
                // started, so the return value is not used.
                InstallSDK(this.f1.pref.program_langue);
            }
        }
        /// <summary>
        /// Starts SDK registration from the DT Max install folder found in HKCU, then tells the
        /// user to restart; returns true only when that folder was found.
        /// </summary>
        private bool InstallSDK(string langue)
        {
            bool registrered = false;
            string caption = string.Empty;
            string msg = string.Empty;

            // -- Find DT Max in Registry
            string dtMaxPath = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\Dr Tax\\DT Max\\Setup", "Program path", null);

            // The registry "Program path" is concatenated directly with the exe name, so it is
            // expected to end with a backslash.
            if (dtMaxPath != null)
            {
                // -- Register SDK in Windows Registry
                ExecuteCommand(dtMaxPath + "dtmaxsdk.exe", "/register");

                if (langue == "F")
                {
                    caption = "Enregistrement du SDK";
                    msg = "Enregistrement en cours. Veuillez redémarrer DT Importation.\n\n";
                }
                else
                {
                    caption = "SDK Registration";
                    msg = "SDK Registration in progress. Please restart DT Import.\n\n";
                }

                registrered = true;
            }

            if (dtMaxPath == null)
            {
                if (langue == "F")
                {
                    caption = "Incapable de repérer DT Max";
                    msg = "Veuillez vous assurer d'avoir installé DT Max correctement.";
                }
                else
                {
                    caption = "Unable to locate DT Max";
                    msg = "Please make sure that DT Max is properly installed on your system.";
                }
            }

            // One of the two branches above always sets msg, so this message and Quit always
            // happen.
            if (msg != string.Empty)
            {
                MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.f1.Quit(null, null);
            }

            return registrered;
        }
        /// <summary>
        /// launch command
        /// </summary>
        /// <param name="command"></param>
        public static void ExecuteCommand(string command)
        {
            // Passes the whole string to cmd.exe /c, so shell metacharacters in command are
            // interpreted; the two-argument overload avoids the shell.
            ProcessStartInfo processInfo = new ProcessStartInfo("cmd.exe", "/c " + command)
            {
                Verb = "runas",
                UseShellExecute = true,
                CreateNoWindow = false
            };

            // With Verb "runas", refusing the elevation prompt makes Process.Start throw
            // Win32Exception, which is not caught here.
            Process process = Process.Start(processInfo);
            process.WaitForExit();
            process.Close();
        }
        /// <summary>
        /// launch a program with its arguments, without going through the command shell
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="arguments"></param>
        public static void ExecuteCommand(string fileName, string arguments)
        {
            ProcessStartInfo processInfo = new ProcessStartInfo(fileName, arguments)
            {
                Verb = "runas",
                UseShellExecute = true,
                CreateNoWindow = false
            };

            Process process = Process.Start(processInfo);
            process.WaitForExit();
            process.Close();
        }
        /// <summary>
        /// reset everything
        /// </summary>
        private void Reset_All()
        {
            // Close only calls the SDK exit when a session is active, so calling this while
            // disconnected is harmless.
            this.f1.requete.Close();
            this.f1.Reset_DataGrid(null, null);
            // IsActive runs before Switch so the relabelled login button reflects the closed
            // connection.
            this.f1.IsActive();

            // - Adjust the DT Max version regarding the prog language
            this.f1.language.Switch();
        }
        /// <summary>
        /// reset connection with DT Max
        /// </summary>
        private void Reset_Connexion()
        {
            // Same as Reset_All without clearing the client grid, for changes that keep the listed
            // clients valid.
            this.f1.requete.Close();
            this.f1.IsActive();

            // - Adjust the DT Max version regarding the prog language
            this.f1.language.Switch();
        }
        #endregion
    }
}

/*
 * Provides the login window where the user picks tax year, module, database language, user,
 * passwords and database folder, and opens a connection through the main window's request object.
 * Preferences and the connection flag live on the owning MainForm; this form keeps only the last
 * folder picked by the dialog. A change to year, module, user, either password or database path
 * first calls Reset_Connexion, which closes the connection, resets the search window and recolours
 * the buttons. Login checks that the SDK's COM class is registered, and if it is not, runs
 * elevated registration and quits the program.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

using FennoLix.Utiles;

namespace FennoLix.Forms
{
    /// <summary>
    /// Dialog owned by MainForm that reads and writes the owner's shared fields directly, so any
    /// edit here is seen by the main and search windows at once.
    /// </summary>
    public class Fopen : Form
    {
        /// <summary>
        /// Owner window holding pref, passwrd, requete, fsearch and the main-window buttons this
        /// form recolours and relabels.
        /// </summary>
        private readonly MainForm f1;
        /// <summary>
        /// Last folder chosen with the browse dialog, stored with a trailing backslash, and used
        /// only to decide whether a new pick resets an open connection.
        /// </summary>
        private string datapath = string.Empty;

        #region FORM
        public Fopen(MainForm form1)
        {
            // f1 is assigned before InitializeComponent so any handler wired there can dereference
            // it.
            f1 = form1;
            InitializeComponent();
        }
        #endregion

        public void Color_Connexion()
        {
            // Nothing is recoloured until the request object exists.
            if (f1.requete != null)
            {
                if (f1.requete.connexion_active)
                {
                    btnLogin.ForeColor = Color.White;
                    btnLogin.BackColor = Color.DarkGreen;
                    f1.butn_fopen1.ForeColor = Color.White;
                    f1.butn_fopen1.BackColor = Color.DarkGreen;
                    Search_changed(Color.White, Color.DarkGreen);
                }
                else
                {
                    // When disconnected, the login button goes back to neutral, but the main and
                    // search buttons turn white on dark red so the logged-out state stays visible
                    // elsewhere.
                    btnLogin.ForeColor = Color.Black;
                    btnLogin.BackColor = Color.Transparent;
                    f1.butn_fopen1.ForeColor = Color.White;
                    f1.butn_fopen1.BackColor = Color.DarkRed;
                    Search_changed(Color.White, Color.DarkRed);
                }
                // The export buttons and main-window texts depend on the connection state, so they
                // are refreshed after every colour change.
                f1.fct.Buttons_Export();
                f1.fct.Language();
            }
        }
        /// <summary>
        /// Any value other than "F", including null, selects English.
        /// </summary>
        public void Language()
        {
            // This is the interface language, stored as a string. It is separate from the database
            // language held as a char in pref.language.
            if (f1.pref.program_langue == "F")
            { French(); }
            else
            { English(); }
        }
        /// <summary>
        /// Like French, this reads f1.requete without a null check, so the request object must
        /// exist before either is called.
        /// </summary>
        private void English()
        {
            this.Text = "DT Toolkit";
            luser.Text = "Username";
            lpassword.Text = "Password";
            lsdkpswd.Text = "SDK password";
            ldatabase.Text = "Database location";
            lTaxmodule.Text = "Products";
            lTaxyear.Text = "Tax year";
            llanguage.Text = "DB language";
            btnLogin.Text = "Login";
            btnClose.Text = "Close";
            // Only the item texts are replaced, so index 0 still means English and index 1 French
            // for Langue_Changed.
            cboLangue.Items[0] = "English";
            cboLangue.Items[1] = "French";
            // The caption shows the module and year when connected. Example: module 1, year 2024
            // gives "...T1 - 2024".
            btnLogin.Text = f1.requete.connexion_active ? "Connected to DT Max - T" + f1.pref.module + " - " + f1.pref.taxyear : "Login";
            // The product name is set only for module 1, and any other module keeps whatever the
            // label already shows.
            if (f1.pref.module == 1)
            { lblProdname.Text = "PERSONAL"; }
            f1.butn_fopen1.Text = f1.requete.connexion_active ? "Connected" : "Logged out";
        }
        private void French()
        {
            this.Text = "DT Développeur";
            lTaxyear.Text = "Année";
            lTaxmodule.Text = "Produits";
            llanguage.Text = "Langue de la BD";
            luser.Text = "Nom d'usager";
            lpassword.Text = "Mot de passe";
            lsdkpswd.Text = "Mot de passe (SDK)";
            ldatabase.Text = "Emplacement de la base de données";
            btnClose.Text = "Fermer";
            cboLangue.Items[0] = "Anglais";
            cboLangue.Items[1] = "Français";
            // This caption has no dash before the T, unlike the English one. Example: module 1,
            // year 2024 gives "Connecté à DT Max T1 - 2024".
            btnLogin.Text = f1.requete.connexion_active ? "Connecté à DT Max T" + f1.pref.module + " - " + f1.pref.taxyear : "Connexion";
            if (f1.pref.module == 1)
            { lblProdname.Text = "PARTICULIERS"; }
            f1.butn_fopen1.Text = f1.requete.connexion_active ? "Connecté" : "Déconnecté";
        }

        /// <summary>
        /// Close must come before Color_Connexion, because the colours and captions are chosen from
        /// connexion_active after closing.
        /// </summary>
        private void Reset_Connexion()
        {
            // Without a request object there is nothing to close, but the search reset and
            // recolouring still run.
            if (f1.requete != null)
            { f1.requete.Close(); }
            f1.fsearch.Reset();
            Color_Connexion();
        }
        /// <summary>
        /// Mirrors the connection colours onto the search window's online button, which
        /// Color_Connexion calls in both states.
        /// </summary>
        private void Search_changed(Color forcolor, Color backcolor)
        {
            f1.fsearch.btnOnline.ForeColor = forcolor;
            f1.fsearch.btnOnline.BackColor = backcolor;
        }

        #region METHODE

        /// <summary>
        /// langue is the interface language string, so only "F" gives French texts. A message box
        /// is shown in both branches, and then the program quits.
        /// </summary>
        private void InstallSDK(string langue)
        {
            string title = string.Empty;
            string message = string.Empty;

            // The install folder is read from the current user's hive, and null means it is not
            // installed. The executable name is appended directly, so the stored path must already
            // end with a separator.
            string programpath = (string)Registry.GetValue($@"HKEY_CURRENT_USER\Software\Dr Tax\DT Max\Setup", "Program path", null);
            if (programpath != null)
            {
                //##### WARNING : REGISTRATION OF SDK MUST BE DONE IN ADMIN MODE #####
                this.ExecuteCommand(programpath + "dtmaxsdk.exe", "/register");
                if (langue == "F")
                {
                    title = @"Enregistrement du SDK";
                    message = @"Enregistrement en cours. Veuillez redémarrer DT Importation." + "\n\n";
                }
                else
                {
                    title = @"SDK Registration";
                    message = @"SDK Registration in progress. Please restart DT Import." + "\n\n";
                }
            }
            // Exclusive with the branch above, so exactly one title and message pair is filled
            // before the box is shown.
            if (programpath == null)
            {
                if (langue == "F")
                {
                    title = @"Incapable de repérer DT Max";
                    message = @"Veuillez vous assurer d'avoir installé DT Max correctement.";
                }
                else
                {
                    title = @"Unable to locate DT Max";
                    message = @"Please make sure that DT Max is properly installed on your system.";
                }
            }
            System.Windows.Forms.MessageBox.Show(text: message, caption: title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
            // The program quits whether registration worked or not. The user must restart for the
            // new COM registration to be picked up.
            f1.evenements.Menu_Quit(null, null);
        }
        private void ExecuteCommand(string fileName, string arguments)
        {
            // Elevation through the "runas" verb works only with UseShellExecute set to true.
            // Registration needs administrator rights, so the user sees a UAC prompt.
            Process process;
            try
            {
                // If the user declines the UAC prompt, Process.Start throws Win32Exception and the
                // method returns at once. InstallSDK then still shows its message and quits.
                process = Process.Start(new ProcessStartInfo(fileName, arguments)
                {
                    Verb = "runas",
                    UseShellExecute = true,
                    CreateNoWindow = false
                });
            }
            catch (Win32Exception)
            { return; }
            // This blocks the UI thread until the registration process exits, so the message below
            // appears only after registration ends.
            process.WaitForExit();
            // Releases the process handle after the exit has been observed.
            process.Close();
        }
        #endregion

        #region EVENTS
        private void Taxyear_Changed(object sender, EventArgs e)
        {
            // The year comes from the item text, so "2024" gives 2024. The reset runs before the
            // store so the comparison still sees the previous year.
            int year = Getting.IntFromString(cboTaxYear.SelectedItem.ToString());

            if (year != f1.pref.taxyear)
            { Reset_Connexion(); }
            f1.pref.taxyear = year;
            lblTaxyear.Text = year.ToString(); ;
            f1.lblTaxYear.Text = year.ToString();
            // Runs last, once the preference and both year labels hold the new value.
            f1.language.Set_Menu(f1);
        }
        private void Module_Changed(object sender, EventArgs e)
        {
            // The combo index is zero-based and the module number is one-based. The switch maps
            // indexes 1..3 to modules 2..4, and any other index, including -1 for no selection, to
            // module 1. Example: index 0 gives module 1.
            if (f1.pref.module != cboModule.SelectedIndex + 1)
            { Reset_Connexion(); }
            switch (cboModule.SelectedIndex)
            {
                case 1:
                    f1.pref.module = 2;
                    break;

                case 2:
                    f1.pref.module = 3;
                    break;

                case 3:
                    f1.pref.module = 4;
                    break;

                default:
                    f1.pref.module = 1;
                    break;
            }
        }
        /// <summary>
        /// Unlike the other field handlers, a change of database language does not reset an open
        /// connection.
        /// </summary>
        private void Langue_Changed(object sender, EventArgs e)
        {
            // Index 1 means French. Anything else, including no selection, falls back to English.
            if (cboLangue.SelectedIndex == 1)
            { f1.pref.language = 'F'; }
            else
            { f1.pref.language = 'E'; }
        }
        private void User_Changed(object sender, EventArgs e)
        {
            // TextChanged fires on every keystroke, so typing a name resets an open connection at
            // the first character that differs.
            if (f1.pref.user != txtUser.Text)
            { Reset_Connexion(); }

            f1.pref.user = txtUser.Text;
        }
        private void Password_Changed(object sender, EventArgs e)
        {
            // The password is kept on the main form itself rather than in pref, unlike the SDK
            // password below.
            if (f1.passwrd != txtPwd.Text)
            { Reset_Connexion(); }
            f1.passwrd = txtPwd.Text;
        }
        private void SDK_Password_Changed(object sender, EventArgs e)
        {
            if (f1.pref.sdkpswd != txtSDKpwd.Text)
            { Reset_Connexion(); }
            f1.pref.sdkpswd = txtSDKpwd.Text;
        }
        private void Database_Changed(object sender, EventArgs e)
        {
            // SelectedItem is read without a null check, so this handler relies on an item being
            // selected when it fires.
            if (f1.pref.datapath != cboDatabase.SelectedItem.ToString())
            { Reset_Connexion(); }
            f1.pref.datapath = cboDatabase.SelectedItem.ToString();
        }
        private void Button_Database_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog ofd = new FolderBrowserDialog();

            if (f1.pref.program_langue == "F")
            { ofd.Description = @"Sélectionner le dossier renfermant la base de données."; }
            else
            { ofd.Description = @"Select folder containing the database."; }

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // datapath is set only by this dialog and starts empty. While connected, the first
                // folder picked therefore always resets the connection.
                if (f1.requete.connexion_active && datapath != ofd.SelectedPath + @"\")
                { Reset_Connexion(); }
                string path = ofd.SelectedPath;
                // A trailing backslash is added so the duplicate check matches. Example: "C:\Data"
                // becomes "C:\Data\", the same form the list holds.
                if (!path.EndsWith(@"\")) { path += @"\"; }
                // The duplicate check is an exact, case-sensitive string match, so "C:\Data\" and
                // "C:\data\" would both be added.
                if (f1.pref.listpath.FindIndex(x => x == path) < 0)
                {
                    f1.pref.listpath.Add(path);
                    // The list is kept sorted, and the combo is rebuilt from it so both stay in
                    // the same order.
                    f1.pref.listpath.Sort();

                    cboDatabase.Items.Clear();
                    foreach (string str in f1.pref.listpath)
                    { cboDatabase.Items.Add(str); }
                }

                // Setting SelectedItem raises Database_Changed, which stores the path in the
                // preferences and resets the connection if it differs.
                cboDatabase.SelectedItem = path;
                // Records the pick so the next dialog choice can be compared with it.
                datapath = path;
            }
        }
        private void Button_Login_Click(object sender, EventArgs e)
        {
            // Check if the SDK is installed
            RegistryKey checkKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\DtMaxSdk.DtMaxCom");

            if (checkKey != null)
            {
                // If already connected, a click does nothing. Changing a field is what drops the
                // connection.
                if (!f1.requete.connexion_active)
                {
                    // Open may leave connexion_active false, so the flag is tested again instead
                    // of assuming success.
                    f1.requete.Open();

                    if (f1.requete.connexion_active)
                    { f1.butn_fopen1.BackColor = Color.DarkGreen; }

                    // Recolours in either outcome: green on success, and the dark red logged-out
                    // state if Open failed.
                    Color_Connexion();
                }
            }
            else
            {
                // The window is hidden first so its TopMost setting does not cover the elevation
                // prompt and the message box.
                this.Visible = false;
                InstallSDK(f1.pref.program_langue);
                return;
            }
        }
        private void Button_Close_Click(object sender, EventArgs e)
        {
            // The form is only hidden, not closed, so its field values and datapath carry over to
            // the next time it is shown.
            this.Visible = false;
        }
        #endregion

        #region DESIGNER
        /// <summary>
        /// Container for designer-created components, released in Dispose.
        /// </summary>
        private IContainer components;
        private PictureBox pb1;
        public ComboBox cboLangue;
        public Label llanguage;
        public Label lTaxmodule;
        public ComboBox cboTaxYear;
        public Label lTaxyear;
        public Button btnClose;
        public Button bBrowseDatabase;
        public Button btnLogin;
        public ComboBox cboDatabase;
        public Label ldatabase;
        public TextBox txtSDKpwd;
        public Label lsdkpswd;
        public TextBox txtPwd;
        public Label lpassword;
        public TextBox txtUser;
        public Label luser;
        private Label lblTaxyear;
        public Label lblProdname;
        private Label lblProduit;
        public ComboBox cboModule;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            { components.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed-size window: equal minimum and maximum size, TopMost, and no control
        /// box, so it is dismissed only through btnClose. Handlers are wired here:
        /// SelectedIndexChanged for the four combos, TextChanged for the three text boxes, and
        /// Click for the three buttons. The year list runs from 2026 down to 2017. The user box
        /// accepts at most four characters and forces upper case. The module combo holds only "T1",
        /// so index 0, module 1, is the only choice. Label texts set here are replaced once
        /// Language runs.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Fopen));
            pb1 = new PictureBox();
            cboLangue = new ComboBox();
            llanguage = new Label();
            lTaxmodule = new Label();
            cboTaxYear = new ComboBox();
            lTaxyear = new Label();
            btnClose = new Button();
            bBrowseDatabase = new Button();
            btnLogin = new Button();
            cboDatabase = new ComboBox();
            ldatabase = new Label();
            txtSDKpwd = new TextBox();
            lsdkpswd = new Label();
            txtPwd = new TextBox();
            lpassword = new Label();
            txtUser = new TextBox();
            luser = new Label();
            lblTaxyear = new Label();
            lblProdname = new Label();
            lblProduit = new Label();
            cboModule = new ComboBox();
            ((ISupportInitialize)pb1).BeginInit();
            this.SuspendLayout();
            // pb1
            pb1.ErrorImage = null;
            pb1.Image = (Image)resources.GetObject("pb1.Image");
            pb1.InitialImage = null;
            pb1.Location = new Point(11, 11);
            pb1.Name = "pb1";
            pb1.Size = new Size(80, 38);
            pb1.SizeMode = PictureBoxSizeMode.StretchImage;
            pb1.TabIndex = 240;
            pb1.TabStop = false;
            // cboLangue
            cboLangue.DropDownStyle = ComboBoxStyle.DropDownList;
            cboLangue.FlatStyle = FlatStyle.Flat;
            cboLangue.Font = new Font("Segoe UI", 9.75F);
            cboLangue.FormattingEnabled = true;
            cboLangue.ItemHeight = 17;
            cboLangue.Items.AddRange(new object[] { "English", "French" });
            cboLangue.Location = new Point(457, 31);
            cboLangue.Margin = new Padding(3, 2, 3, 2);
            cboLangue.Name = "cboLangue";
            cboLangue.Size = new Size(107, 25);
            cboLangue.TabIndex = 221;
            cboLangue.SelectedIndexChanged += new EventHandler(Langue_Changed);
            // llanguage
            llanguage.AutoSize = true;
            llanguage.Font = new Font("Segoe UI", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            llanguage.Location = new Point(454, 11);
            llanguage.Name = "llanguage";
            llanguage.Size = new Size(107, 13);
            llanguage.TabIndex = 239;
            llanguage.Text = "Database language";
            // lTaxmodule
            lTaxmodule.AutoSize = true;
            lTaxmodule.Font = new Font("Segoe UI", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lTaxmodule.Location = new Point(341, 11);
            lTaxmodule.Name = "lTaxmodule";
            lTaxmodule.Size = new Size(67, 13);
            lTaxmodule.TabIndex = 238;
            lTaxmodule.Text = "Tax module";
            // cboTaxYear
            cboTaxYear.BackColor = Color.White;
            cboTaxYear.DropDownStyle = ComboBoxStyle.DropDownList;
            cboTaxYear.FlatStyle = FlatStyle.Flat;
            cboTaxYear.Font = new Font("Segoe UI", 9.75F);
            cboTaxYear.FormattingEnabled = true;
            cboTaxYear.ItemHeight = 17;
            cboTaxYear.Items.AddRange(new object[] { "2026", "2025", "2024", "2023", "2022", "2021", "2020", "2019", "2018", "2017" });
            cboTaxYear.Location = new Point(231, 31);
            cboTaxYear.Margin = new Padding(3, 2, 3, 2);
            cboTaxYear.Name = "cboTaxYear";
            cboTaxYear.Size = new Size(107, 25);
            cboTaxYear.TabIndex = 220;
            cboTaxYear.SelectedIndexChanged += new EventHandler(Taxyear_Changed);
            // lTaxyear
            lTaxyear.AutoSize = true;
            lTaxyear.Font = new Font("Segoe UI", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lTaxyear.Location = new Point(228, 11);
            lTaxyear.Name = "lTaxyear";
            lTaxyear.Size = new Size(41, 13);
            lTaxyear.TabIndex = 236;
            lTaxyear.Text = "Année";
            // btnClose
            btnClose.BackColor = SystemColors.Control;
            btnClose.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            btnClose.ForeColor = Color.Black;
            btnClose.Location = new Point(454, 265);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(107, 27);
            btnClose.TabIndex = 228;
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = false;
            btnClose.Click += new EventHandler(Button_Close_Click);
            // bBrowseDatabase
            bBrowseDatabase.BackColor = Color.Transparent;
            bBrowseDatabase.BackgroundImage = (Image)resources.GetObject("bBrowseDatabase.BackgroundImage");
            bBrowseDatabase.BackgroundImageLayout = ImageLayout.Stretch;
            bBrowseDatabase.Location = new Point(536, 194);
            bBrowseDatabase.Name = "bBrowseDatabase";
            bBrowseDatabase.Size = new Size(25, 25);
            bBrowseDatabase.TabIndex = 226;
            bBrowseDatabase.UseVisualStyleBackColor = false;
            bBrowseDatabase.Click += new EventHandler(Button_Database_Click);
            // btnLogin
            btnLogin.BackColor = SystemColors.Control;
            btnLogin.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            btnLogin.ForeColor = Color.Black;
            btnLogin.Location = new Point(231, 232);
            btnLogin.Name = "btnLogin";
            btnLogin.Size = new Size(330, 27);
            btnLogin.TabIndex = 227;
            btnLogin.Text = "Login";
            btnLogin.UseVisualStyleBackColor = false;
            btnLogin.Click += new EventHandler(Button_Login_Click);
            // cboDatabase
            cboDatabase.FormattingEnabled = true;
            cboDatabase.Location = new Point(231, 195);
            cboDatabase.Name = "cboDatabase";
            cboDatabase.Size = new Size(299, 25);
            cboDatabase.TabIndex = 225;
            cboDatabase.SelectedIndexChanged += new EventHandler(Database_Changed);
            // ldatabase
            ldatabase.AutoSize = true;
            ldatabase.Font = new Font("Segoe UI", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            ldatabase.Location = new Point(228, 175);
            ldatabase.Name = "ldatabase";
            ldatabase.Size = new Size(98, 13);
            ldatabase.TabIndex = 235;
            ldatabase.Text = "DT Max Database";
            // txtSDKpwd
            txtSDKpwd.Font = new Font("Segoe UI", 9.75F);
            txtSDKpwd.Location = new Point(231, 140);
            txtSDKpwd.Margin = new Padding(3, 2, 3, 2);
            txtSDKpwd.MaxLength = 300;
            txtSDKpwd.Name = "txtSDKpwd";
            txtSDKpwd.PasswordChar = '*';
            txtSDKpwd.Size = new Size(330, 25);
            txtSDKpwd.TabIndex = 224;
            txtSDKpwd.TextChanged += new EventHandler(SDK_Password_Changed);
            // lsdkpswd
            lsdkpswd.AutoSize = true;
            lsdkpswd.Font = new Font("Segoe UI", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lsdkpswd.Location = new Point(228, 120);
            lsdkpswd.Name = "lsdkpswd";
            lsdkpswd.Size = new Size(81, 13);
            lsdkpswd.TabIndex = 234;
            lsdkpswd.Text = "SDK Password";
            // txtPwd
            txtPwd.Font = new Font("Segoe UI", 9.75F);
            txtPwd.Location = new Point(344, 86);
            txtPwd.Margin = new Padding(3, 2, 3, 2);
            txtPwd.MaxLength = 300;
            txtPwd.Name = "txtPwd";
            txtPwd.PasswordChar = '*';
            txtPwd.Size = new Size(217, 25);
            txtPwd.TabIndex = 223;
            txtPwd.TextChanged += new EventHandler(Password_Changed);
            // lpassword
            lpassword.AutoSize = true;
            lpassword.Font = new Font("Segoe UI", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lpassword.Location = new Point(341, 66);
            lpassword.Name = "lpassword";
            lpassword.Size = new Size(57, 13);
            lpassword.TabIndex = 233;
            lpassword.Text = "Password";
            // txtUser
            txtUser.CharacterCasing = CharacterCasing.Upper;
            txtUser.Font = new Font("Segoe UI", 9.75F);
            txtUser.Location = new Point(231, 86);
            txtUser.Margin = new Padding(3, 2, 3, 2);
            txtUser.MaxLength = 4;
            txtUser.Name = "txtUser";
            txtUser.Size = new Size(107, 25);
            txtUser.TabIndex = 222;
            txtUser.TextChanged += new EventHandler(User_Changed);
            // luser
            luser.AutoSize = true;
            luser.Font = new Font("Segoe UI", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            luser.Location = new Point(228, 66);
            luser.Name = "luser";
            luser.Size = new Size(30, 13);
            luser.TabIndex = 232;
            luser.Text = "User";
            // lblTaxyear
            lblTaxyear.AutoSize = true;
            lblTaxyear.Font = new Font("Calibri", 26.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblTaxyear.ForeColor = Color.DarkOrange;
            lblTaxyear.Location = new Point(44, 153);
            lblTaxyear.Name = "lblTaxyear";
            lblTaxyear.Size = new Size(90, 42);
            lblTaxyear.TabIndex = 231;
            lblTaxyear.Text = "2018";
            // lblProdname
            lblProdname.AutoSize = true;
            lblProdname.Font = new Font("Calibri", 15.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblProdname.ForeColor = Color.DarkOrange;
            lblProdname.Location = new Point(42, 120);
            lblProdname.Name = "lblProdname";
            lblProdname.Size = new Size(108, 26);
            lblProdname.TabIndex = 230;
            lblProdname.Text = "Particuliers";
            // lblProduit
            lblProduit.AutoSize = true;
            lblProduit.Font = new Font("Calibri", 24F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblProduit.ForeColor = Color.DarkOrange;
            lblProduit.Location = new Point(42, 73);
            lblProduit.Name = "lblProduit";
            lblProduit.Size = new Size(49, 39);
            lblProduit.TabIndex = 229;
            lblProduit.Text = "T1";
            // cboModule
            cboModule.BackColor = Color.White;
            cboModule.DropDownStyle = ComboBoxStyle.DropDownList;
            cboModule.FlatStyle = FlatStyle.Flat;
            cboModule.Font = new Font("Segoe UI", 9.75F);
            cboModule.FormattingEnabled = true;
            cboModule.ItemHeight = 17;
            cboModule.Items.AddRange(new object[] { "T1" });
            cboModule.Location = new Point(344, 31);
            cboModule.Margin = new Padding(3, 2, 3, 2);
            cboModule.Name = "cboModule";
            cboModule.Size = new Size(107, 25);
            cboModule.TabIndex = 242;
            cboModule.SelectedIndexChanged += new EventHandler(Module_Changed);
            // Fopen
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(574, 301);
            this.ControlBox = false;
            this.Controls.Add(cboModule);
            this.Controls.Add(pb1);
            this.Controls.Add(cboLangue);
            this.Controls.Add(llanguage);
            this.Controls.Add(lTaxmodule);
            this.Controls.Add(cboTaxYear);
            this.Controls.Add(lTaxyear);
            this.Controls.Add(btnClose);
            this.Controls.Add(bBrowseDatabase);
            this.Controls.Add(btnLogin);
            this.Controls.Add(cboDatabase);
            this.Controls.Add(ldatabase);
            this.Controls.Add(txtSDKpwd);
            this.Controls.Add(lsdkpswd);
            this.Controls.Add(txtPwd);
            this.Controls.Add(lpassword);
            this.Controls.Add(txtUser);
            this.Controls.Add(luser);
            this.Controls.Add(lblTaxyear);
            this.Controls.Add(lblProdname);
            this.Controls.Add(lblProduit);
            this.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Margin = new Padding(3, 4, 3, 4);
            this.MaximumSize = new Size(590, 340);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(590, 340);
            this.Name = "Fopen";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "DT Tool";
            this.TopMost = true;
            ((ISupportInitialize)pb1).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}

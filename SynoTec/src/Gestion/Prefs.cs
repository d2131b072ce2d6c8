namespace SynoTec.Gestion
{
    using SynoTec.Forms;
    using SynoTec.Utiles;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Serialized, so renaming or retyping public fields breaks loading of saved preference files.
    /// </summary>
    [Serializable]
    public class Prefs
    {
        #region public field
        public int groupe = 0;           // -- Group of slips selected
        public char language = 'F';      // -- French language for DT Max
        /// <summary>
        /// Default used only when no saved preferences exist; SetPrefs falls back to the first year
        /// in the list if this one is missing.
        /// </summary>
        public int taxyear = 2026;       // -- Current tax year
        /// <summary>
        /// One-based: 1 to 4 matches combo indexes 0 to 3.
        /// </summary>
        public int module = 1;           // -- Item selected in "produits" in DT Max

        public string user = string.Empty;       // -- User' name for DT Max
        public string datapath = string.Empty;   // -- Path to database in DT Max
        public string sdkpswd = string.Empty;    // -- SDK password in DT Max
        #endregion

        #region private field

        /// <summary>
        /// Number of slip groups; each directory list needs this many entries before GetPrefs
        /// indexes it by groupe.
        /// </summary>
        private readonly int MAX = 4;            // -- the Number of group of slips

        #endregion

        #region public field
        // -- I need this for potential error messages.
        public string program_langue = "E";       // -- English language for DT Importation

        // -- I decided to put my directory contents in a list because we might have 2 different directory
        // -- Typically, one will store test files and the other the true files sent by Revenu Quebec and Revenu Quebec

        public List<string> fed1_directory = new List<string>();       // -- %1 - Federal
        /// <summary>
        /// Indexed by groupe, 0 to MAX - 1; AdjustPaths must run first so indexing does not go out
        /// of range.
        /// </summary>
        public List<string> que1_directory = new List<string>();       // -- %1 - Quebec - releve
        public List<string> que2_directory = new List<string>();       // -- %2 - Quebec - sheet
        #endregion

        #region method
        /// <summary>
        /// constructor
        /// </summary>
        public Prefs() { }
        /// <summary>
        /// set preferences
        /// </summary>
        /// <param name="f1"></param>
        public void SetPrefs(MainForm f1)
        {
            f1.txtUser.Text = this.user;
            f1.txtDatabase.Text = this.datapath;
            f1.txtSDKpwd.Text = this.sdkpswd;

            // -- Note that this was set to SelectedIndex before which is not correct
            f1.cboTaxYear.SelectedItem = this.taxyear.ToString();

            // -- Ensure we don't arrive here with a nothing item selected
            if (Convert.ToString(f1.cboTaxYear.SelectedItem) == string.Empty)
            {
                // Selecting an item that is not in the list leaves SelectedItem null, and
                // Convert.ToString(null) is empty, which triggers this fallback.
                f1.cboTaxYear.SelectedIndex = 0;
            }

            // module is one-based; a saved value outside 1 to 4 makes this assignment throw.
            f1.cboModule.SelectedIndex = this.module - 1;
            f1.cboLangue.SelectedIndex = (this.language == 'F') ? 1 : 0;
            f1.cboGroupe.SelectedIndex = this.groupe;

            // Anything other than "E" is treated as French.
            Global.PROG_LANGUE = this.program_langue == "E" ? Const.ENG : Const.FRA;

        }
        /// <summary>
        /// find what player has to do
        /// </summary>
        /// <param name="f1"></param>
        public void Select(MainForm f1)
        {
            if (Convert.ToString(f1.cboTaxYear.SelectedItem) == string.Empty)
            {
                // Focuses the first control still empty, in form order, so the user is led field
                // by field to login.
                f1.cboTaxYear.Select();
                return;
            }
            if (Convert.ToString(f1.cboModule.SelectedItem) == string.Empty)
            {
                f1.cboModule.Select();
                return;
            }
            if (Convert.ToString(f1.cboLangue.SelectedItem) == string.Empty)
            {
                f1.cboLangue.Select();
                return;
            }
            if (f1.txtUser.Text == string.Empty)
            {
                f1.txtUser.Select();
                return;
            }            
            if (f1.txtPwd.Text == string.Empty)
            {
                f1.txtPwd.Select();
                return;
            }
            if (f1.txtSDKpwd.Text == string.Empty)
            {
                // An empty SDK password moves focus to the database browse button, not the SDK
                // password box.
                f1.bBrowseDatabase.Select();
                return;
            }

            f1.btnLogin.Select();
        }
        /// <summary>
        /// get preferences
        /// </summary>
        /// <param name="f1"></param>
        public void GetPrefs(MainForm f1)
        {
            this.user = f1.txtUser.Text;
            this.datapath = f1.txtDatabase.Text;
            this.sdkpswd = f1.txtSDKpwd.Text;

            // -- Check if cboTaxYear.SelectedItem is null; meaning we don't have a year selected.  
            if (f1.cboTaxYear.SelectedItem != null)
            {
                // -- Use Int32.TryParse for the conversion
                int conv_result;
                // An unparsable year leaves conv_result at 0, which is then stored as the tax
                // year.
                Int32.TryParse(f1.cboTaxYear.SelectedItem.ToString(), out conv_result);
                this.taxyear = conv_result;
            }
            
            switch (f1.cboModule.SelectedIndex)
            {
                case 1:
                    this.module = 2;
                    break;
                case 2:
                    this.module = 3;
                    break;
                case 3:
                    this.module = 4;
                    break;
                default:
                    this.module = 1;
                    break;
            }
            
            // -- Language for DT Max
            if (f1.cboLangue.SelectedIndex == 1)
            {
                this.language = 'F';
            }
            else
            {
                this.language = 'E';
            }

            if (f1.txtFed1Path.Text != string.Empty)
            {
                // Keeps the folder and drops the file name, e.g. "C:\\Slips\\a.xml" gives
                // "C:\\Slips"; the separator is the system's, so a Mono path "/slips/a.xml" gives
                // "/slips".
                this.fed1_directory[this.groupe] = f1.txtFed1Path.Text.Remove(f1.txtFed1Path.Text.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
            }

            if (f1.txtQue1Path.Text != string.Empty)
            {
                this.que1_directory[this.groupe] = f1.txtQue1Path.Text.Remove(f1.txtQue1Path.Text.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
            }

            if (f1.txtQue2Path.Text != string.Empty)
            {
                this.que2_directory[this.groupe] = f1.txtQue2Path.Text.Remove(f1.txtQue2Path.Text.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
            }

            // The group is updated after the directories, so paths are saved under the group that
            // was active when they were loaded.
            this.groupe = f1.cboGroupe.SelectedIndex;
        }

        /// <summary>
        /// adjust path (to a list) for the book of slips
        /// </summary>
        public void AdjustPaths()
        {
            // Pads with empty entries up to MAX; lists already longer are left as they are.
            while (this.fed1_directory.Count < MAX)
            {
                this.fed1_directory.Add("");
            }
            while (this.que1_directory.Count < MAX)
            {
                this.que1_directory.Add("");
            }
            while (this.que2_directory.Count < MAX)
            {
                this.que2_directory.Add("");
            }
        }
        #endregion
    }
}

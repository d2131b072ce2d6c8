/*
 * Runs a single window that loads slip XML files for a chosen group and tax year, merges them into
 * a client grid, and sends the selected client's slips to a host session. The constructor loads
 * the preferences, then the slip catalogues, then the saved screen choices, and checks the
 * session. Choosing a group copies the current screen into the preferences and then empties
 * everything through Reset_DataGrid. Create_List fills the grid, and each grid selection runs
 * Select_Client, which looks the client's SIN up in the host when the session is active.
 * Export_Client checks the chosen client number, then builds a T4, T5 or T3 request and hands it
 * to Import. The filling flag is shared with the selection handler, and the preferences are saved
 * when the window closes.
 */
namespace SynoTec.Forms
{
    using SynoTec.DB;
    using SynoTec.Gestion;
    using SynoTec.Importation;
    using SynoTec.Kw;
    using SynoTec.Request;
    using SynoTec.Searching;
    using SynoTec.Utiles;
    using SynoTec.Warnings;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// The program's one window: login to DT Max, the slip files of a group, the merged client
    /// list, the selected client and its match in DT Max, and the export of its slips.
    /// </summary>
    public partial class MainForm : Form
    {
        #region public field
        public Prefs pref;                          // -- preferences, read at start, saved at the end
        public Requete requete;                     // -- the DT Max session
        public Language language;                   // -- screen texts
        public List<Group> Allslips;                // -- keyword catalogues, for each year and slip
        public string federaName = string.Empty;    // -- description of the federal file
        public string quebecName = string.Empty;    // -- description of the Quebec file
        public Creations creations;                 // -- the merged client list (null before Get list)
        /// <summary>
        /// One instance serves both the client lookups (client numbers, family file, family
        /// information) and the building of export data.
        /// </summary>
        public readonly Export export = new Export();
        #endregion

        #region private field
        private readonly string[] years = { "2026", "2025", "2024" };
        /// <summary>
        /// Indexed by cboGroupe.SelectedIndex, so group 1 expects "T4" federally and "RL-1" for
        /// Quebec; index 0 is never compared because every caller stops on an index below 1.
        /// </summary>
        private readonly string[] federal = { "", "T4", "T5", "T3" };          // -- by cboGroupe index
        private readonly string[] quebec = { "", "RL-1", "RL-3", "RL-16" };
        /// <summary>
        /// Keyed by the client's group; the value is the id of the element shown as income. Any
        /// group missing here shows an empty income.
        /// </summary>
        private readonly Dictionary<string, string> income = new Dictionary<string, string>()
        {
            { "T4", "15079" }, { "T5", "12476" }, { "T3", "12477" }
        };
        /// <summary>
        /// Set around Rows.Clear and Rows.Add so that Data_SelectionChanged does not run
        /// Select_Client while the rows and creations disagree.
        /// </summary>
        private bool filling;                       // -- the grid is being filled; selection events wait
        #endregion

        /// <summary>
        /// command is "E" or "F" (the screen language) or empty for the saved one.
        /// </summary>
        public MainForm(string command)
        {
            // pref is set first: the "already running" warning reads it from a form built here.
            this.pref = Ouvrir.Open_Preferences() ?? new Prefs();
            // Any value other than "E" or "F" keeps the language read from the saved preferences.
            this.pref.AdjustPaths();
            if (command == "E" || command == "F")
            {
                this.pref.program_langue = command;
            }

            // Must run before any line that touches a control, including the tax-year items added
            // next.
            this.InitializeComponent();
            this.cboTaxYear.Items.AddRange(this.years);
            this.requete = new Requete(this);
            this.language = new Language(this);

            // The slip catalogues are loaded and checked before the saved choices are put on
            // screen.
            this.Allslips = XmlFilesInformation.SetAllXmlLists(this);
            Erreur.CheckSlipsInformation(this, this.Allslips);

            this.pref.SetPrefs(this);
            // -- The handlers are wired once the saved choices are shown, so showing them resets nothing
            new Evenements(this);
            this.cboGroupe.SelectedIndexChanged += new EventHandler(this.Groupe_Changed);
            this.pref.Select(this);
            this.language.Switch();
            // Runs last so that the login button colours and the host fields match the session
            // state from the start.
            this.IsActive();
        }

        #region public method
        /// <summary>
        /// Shows whether DT Max is connected; a closed session clears what came from it, an open
        /// one matches the selected client as a click on it does.
        /// </summary>
        public void IsActive()
        {
            bool active = this.requete.isActive;
            this.btnLogin.BackColor = active ? Color.DarkGreen : SystemColors.Control;
            this.btnLogin.ForeColor = active ? Color.White : Color.Black;
            // A closed session clears only the host side and keeps the slip details. An open
            // session reruns the whole selection, including the SIN lookup.
            if (!active)
            {
                this.Clear_Host();
            }
            else
            {
                this.Select_Client();
            }
        }

        public void Quit(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Empties the list, the selection and the chosen files.
        /// </summary>
        public void Reset_DataGrid(object sender, EventArgs e)
        {
            // Nulled first, so Selected_Client returns null while the grid is being emptied.
            this.creations = null;
            this.filling = true;
            this.data.Rows.Clear();
            this.filling = false;
            this.Clear_Selection();
            this.txtFed1Path.Text = string.Empty;
            this.txtQue1Path.Text = string.Empty;
            this.txtQue2Path.Text = string.Empty;
            this.txtResearch.Text = string.Empty;
            this.federaName = string.Empty;
            this.quebecName = string.Empty;
            // The file-name labels are redrawn from the names just emptied.
            this.language.SetFederalFileName();
            this.language.SetQuebec1FileName();
            this.language.SetQuebec2FileName();
        }
        #endregion

        #region slip files
        private void Browse_Fed(object sender, EventArgs e)
        {
            if (this.cboGroupe.SelectedIndex < 1)
            {
                Erreur.GroupSlip_Missing(this);
                return;
            }
            // Starts in the folder stored for the current group (pref.groupe). Pick_File returns
            // null on cancel, and then the current file is kept.
            string path = this.Pick_File(this.pref.fed1_directory[this.pref.groupe]);
            if (path != null)
            {
                this.Set_Fed_File(path);
            }
        }

        private void Browse_Que(object sender, EventArgs e)
        {
            if (this.cboGroupe.SelectedIndex < 1)
            {
                Erreur.GroupSlip_Missing(this);
                return;
            }
            // One handler serves both Quebec buttons: the sender picks the target box and its
            // folder list, and any sender other than btnBrowseQue2 goes to the first box.
            TextBox box = sender == this.btnBrowseQue2 ? this.txtQue2Path : this.txtQue1Path;
            List<string> folders = sender == this.btnBrowseQue2 ? this.pref.que2_directory : this.pref.que1_directory;
            string path = this.Pick_File(folders[this.pref.groupe]);
            if (path != null)
            {
                this.Set_Que_File(path, box);
            }
        }

        /// <summary>
        /// Takes the federal file of the group if it holds that slip for the tax year.
        /// </summary>
        public bool Set_Fed_File(string path)
        {
            // On rejection Good_File has already shown its message, and the box keeps its previous
            // path.
            if (!this.Good_File(path, this.federal, true))
            {
                return false;
            }
            this.txtFed1Path.Text = path;
            this.federaName = Tools.SetFileInfo(path);
            this.language.SetFederalFileName();
            return true;
        }

        /// <summary>
        /// Takes a Quebec file of the group (into box) if it holds that slip for the tax year.
        /// </summary>
        public bool Set_Que_File(string path, TextBox box)
        {
            if (!this.Good_File(path, this.quebec, false))
            {
                return false;
            }
            box.Text = path;
            // Both Quebec boxes share quebecName, so the last accepted file gives the name, and
            // both labels are refreshed.
            this.quebecName = Tools.SetFileInfo(path);
            this.language.SetQuebec1FileName();
            this.language.SetQuebec2FileName();
            return true;
        }

        private bool Good_File(string path, string[] slips, bool isFederal)
        {
            int groupe = this.cboGroupe.SelectedIndex;
            if (groupe < 1)
            {
                Erreur.GroupSlip_Missing(this);
                return false;
            }
            // The product read from the file must equal the slip of the group index. For example,
            // group 2 expects "T5" from the federal file and "RL-3" from a Quebec file. An empty
            // product is reported as a bad XML file rather than as a wrong slip.
            string produit = Tools.GetSlipProd(path);
            if (produit != slips[groupe])
            {
                if (produit == string.Empty)
                    Erreur.BadXmlFile(this);
                else if (isFederal)
                    Erreur.MustBeFederalSlip(this, produit, slips[groupe]);
                else
                    Erreur.MustBeQuebecSlip(this, produit, slips[groupe]);
                return false;
            }
            // The slip's year is compared with the tax year stored in the preferences, not with
            // the combo box text.
            string year = Tools.GetSplipYear(path);
            if (!Tools.IsGoodYear(year, this.pref.taxyear.ToString()))
            {
                Erreur.MustBeInTheSameTaxYear(this, year);
                return false;
            }
            return true;
        }

        private string Pick_File(string folder)
        {
            using (var fd = new OpenFileDialog())
            {
                fd.Filter = "Xml (*.xml)|*.xml";
                // An empty or missing folder leaves the dialog at its default starting folder.
                if (folder != string.Empty && Directory.Exists(folder))
                {
                    fd.InitialDirectory = folder;
                }
                // Returns null on anything but OK, which callers treat as no choice.
                return fd.ShowDialog(this) == DialogResult.OK ? fd.FileName : null;
            }
        }

        /// <summary>
        /// A new group of slips: the files chosen so far are kept under the old one.
        /// </summary>
        private void Groupe_Changed(object sender, EventArgs e)
        {
            // Reads the screen into the preferences before the reset empties the paths, so the
            // files chosen so far are kept under the group that was left.
            this.pref.GetPrefs(this);
            this.Reset_DataGrid(null, null);
        }
        #endregion

        #region client list
        private void CreateList_Click(object sender, EventArgs e)
        {
            this.Create_List();
        }

        /// <summary>
        /// Builds the merged list from the federal file and the first Quebec file given.
        /// </summary>
        public void Create_List()
        {
            int groupe = this.cboGroupe.SelectedIndex;
            string fed = this.txtFed1Path.Text;
            // The first Quebec box takes priority, and the second is used only when the first is
            // empty, so at most one Quebec file is merged.
            string que = this.txtQue1Path.Text != string.Empty ? this.txtQue1Path.Text : this.txtQue2Path.Text;

            if (groupe < 1)
            {
                Erreur.GroupSlip_Missing(this);
                return;
            }
            // The federal file is required. A Quebec file alone gives a warning naming the group's
            // federal slip, and no file at all gives the empty-list error.
            if (fed == string.Empty)
            {
                if (que != string.Empty)
                    Avertissement.CannotProceedWithNoFedSlip(this, this.federal[groupe]);
                else
                    Erreur.List_is_Empty(this);
                return;
            }
            // Both paths are checked for existence again, because a file could have been moved
            // after it was chosen.
            if (!File.Exists(fed) || (que != string.Empty && !File.Exists(que)))
            {
                Erreur.NeedFormMaxXmlFile(this);
                return;
            }

            Creations list;
            try
            {
                // Any exception while merging is treated like a list where no client holds any
                // element: both are reported as a bad XML file.
                list = new Creations(this, fed, que);
            }
            catch (Exception)
            {
                list = null;
            }
            if (list == null || !list.lFusionnee.Exists(x => x.list_info.Count > 0))
            {
                Erreur.BadXmlFile(this);
                return;
            }
            // -- Recipient type 1 (individual) or 2 (joint) only: the slips go into a T1
            if (list.lFusionnee.Exists(x => x.list_info.Exists(y => y.id == "12462" && y.value != "1" && y.value != "2")))
            {
                Erreur.SlipNotMaidForIndividual(this);
                return;
            }

            // Stored only after every check passes, so a rejected build leaves the previous list
            // and grid in place.
            this.creations = list;
            this.filling = true;
            this.data.Rows.Clear();
            for (int i = 0; i < list.lFusionnee.Count; i++)
            {
                Client c = list.lFusionnee[i];
                // The first column is a 1-based display number. The row index equals the index in
                // lFusionnee, which Selected_Client relies on.
                this.data.Rows.Add((i + 1).ToString(), c.sin, c.firsname, c.lastname);
            }
            this.filling = false;
            // The first row is selected only after filling is cleared, so that selection does run
            // Select_Client.
            this.data.ClearSelection();
            this.Clear_Selection();
            if (this.data.Rows.Count > 0)
            {
                this.Select_Row(0);
            }
        }

        private void Search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Keeps the Enter key from reaching the text box after the search has handled it.
                e.SuppressKeyPress = true;
                this.Search(this.txtResearch.Text.Trim());
            }
        }

        /// <summary>
        /// Selects the first client with this SIN or whose last name starts with the text.
        /// </summary>
        public void Search(string text)
        {
            bool isSin = false;
            // With no list the index stays -1 and the not-found message is shown. isSin is filled
            // by reference and passed on to Bad_Search.
            int index = this.creations != null ? Searchs.GetIndexFromSearch(this.creations.lFusionnee, text, ref isSin) : -1;
            if (index > -1)
            {
                this.Select_Row(index);
            }
            else
            {
                Informations.Bad_Search(this, text, isSin);
            }
        }

        private void Select_Row(int index)
        {
            this.data.ClearSelection();
            // Setting CurrentCell moves CurrentRow, which Selected_Client reads. Cell 1 is the SIN
            // column.
            this.data.CurrentCell = this.data.Rows[index].Cells[1];
            this.data.Rows[index].Selected = true;
        }
        #endregion

        #region selected client
        private void Data_SelectionChanged(object sender, EventArgs e)
        {
            if (!this.filling)
            {
                this.Select_Client();
            }
        }

        /// <summary>
        /// The client of the current row, or null.
        /// </summary>
        public Client Selected_Client()
        {
            int row = this.data.CurrentRow != null ? this.data.CurrentRow.Index : -1;
            // A row past the end of the list, or a missing current row, gives null instead of an
            // index error.
            return this.creations != null && row > -1 && row < this.creations.lFusionnee.Count ? this.creations.lFusionnee[row] : null;
        }

        /// <summary>
        /// Shows the slip of the client, then its client numbers in DT Max (by SIN).
        /// </summary>
        private void Select_Client()
        {
            // Clears first, so a client without a match never shows the previous client's host
            // details.
            this.Clear_Selection();
            Client c = this.Selected_Client();
            if (c == null)
            {
                return;
            }
            this.lNameValue.Text = c.firsname + " " + c.lastname;
            this.lNasValue.Text = c.sin;
            this.lEmployerValue.Text = c.employername;
            // For a "T4" client the element with id "15079" is shown. If that element is missing,
            // or the group has no entry, the income is left empty.
            Element amount = this.income.ContainsKey(c.groupe) ? c.list_info.Find(x => x.id == this.income[c.groupe]) : null;
            this.lIncomeValue.Text = amount != null ? amount.value : string.Empty;

            if (this.requete.isActive)
            {
                // The answer is a comma-separated list: "101, 205," gives the items "101" and
                // "205", because empty entries are dropped and spaces trimmed.
                string ids = this.export.GetClientID(this.requete.dtmax, c.sin);
                foreach (string id in ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    this.cboClientId.Items.Add(id.Trim());
                }
                // No number marks a new client, and more than one number shows a warning. Either
                // way the first number, if any, is preselected.
                this.lisNewClient.Visible = this.cboClientId.Items.Count == 0;
                this.lisMoreThanOne.Visible = this.cboClientId.Items.Count > 1;
                if (this.cboClientId.Items.Count > 0)
                {
                    this.cboClientId.SelectedIndex = 0;
                }
            }
        }

        private void ClientId_Changed(object sender, EventArgs e)
        {
            this.Show_Host_Client(this.cboClientId.Text.Trim());
        }

        /// <summary>
        /// Shows the names DT Max holds for this client number.
        /// </summary>
        private void Show_Host_Client(string id)
        {
            // Cleared first, so an unknown number or a closed session leaves the three fields
            // empty.
            this.lClientidValue.Text = string.Empty;
            this.lFirstnameValue.Text = string.Empty;
            this.lLastnameValue.Text = string.Empty;
            // Host_Client returns empty for any failure, and this method treats empty as "no such
            // client".
            string member = this.requete.isActive && id != string.Empty ? this.Host_Client(id) : string.Empty;
            if (member != string.Empty)
            {
                this.lClientidValue.Text = id;
                this.lFirstnameValue.Text = Tools.GetInfoBetweenTags(member, "<FIRSTNAME>", "</FIRSTNAME>");
                this.lLastnameValue.Text = Tools.GetInfoBetweenTags(member, "<LASTNAME>", "</LASTNAME>");
            }
        }

        /// <summary>
        /// The CLIENT element of this number in its family information, or empty.
        /// </summary>
        private string Host_Client(string id)
        {
            // Takes two host calls: the family file for the number, then that file's family
            // information. An empty file name or a failed read both return empty.
            string file = this.export.GetFamilyFile(this.requete.dtmax, id);
            if (file == string.Empty)
            {
                return string.Empty;
            }
            string info;
            try
            {
                info = this.export.GetFamilyInfo(this.requete.dtmax, file);
            }
            catch (Exception)
            {
                return string.Empty;
            }
            // A plain text search for id="101" (for id 101), cut just before the next closing
            // CLIENT tag, or to the end of the text if there is none.
            int start = info.IndexOf("id=\"" + id + "\"");
            if (start < 0)
            {
                return string.Empty;
            }
            int end = info.IndexOf("</CLIENT>", start);
            return end > -1 ? info.Substring(start, end - start) : info.Substring(start);
        }

        private void Override_Changed(object sender, EventArgs e)
        {
            // -- Overriding lets the user type another client number
            string id = this.cboClientId.Text;
            // The text is saved before the style change and put back after it, so a number already
            // in the box survives the switch to typing. Unchecking returns to the first number
            // found.
            this.cboClientId.DropDownStyle = this.chkOverride.Checked ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            if (this.chkOverride.Checked)
            {
                this.cboClientId.Text = id;
            }
            else if (this.cboClientId.Items.Count > 0)
            {
                this.cboClientId.SelectedIndex = 0;
            }
        }

        private void Clear_Selection()
        {
            this.lNameValue.Text = string.Empty;
            this.lNasValue.Text = string.Empty;
            this.lIncomeValue.Text = string.Empty;
            this.lEmployerValue.Text = string.Empty;
            this.lstInfo.Items.Clear();
            // The host side is cleared together with the slip side, because a new client makes any
            // earlier match meaningless.
            this.Clear_Host();
        }

        private void Clear_Host()
        {
            this.cboClientId.Items.Clear();
            this.cboClientId.Text = string.Empty;
            this.chkOverride.Checked = false;
            this.lisNewClient.Visible = false;
            this.lisMoreThanOne.Visible = false;
            this.lClientidValue.Text = string.Empty;
            this.lFirstnameValue.Text = string.Empty;
            this.lLastnameValue.Text = string.Empty;
        }
        #endregion

        #region export
        private void Inject_Click(object sender, EventArgs e)
        {
            this.Export_Client();
        }

        /// <summary>
        /// Sends the selected client's slips to its family file in DT Max; DT Max's answer is
        /// shown by Import.
        /// </summary>
        public void Export_Client()
        {
            // The checks run in order: session, list, selected client, then client number. Each
            // stops with its own message.
            if (!this.requete.isActive)
            {
                Erreur.Must_Login(this);
                return;
            }
            if (this.creations == null || this.creations.lFusionnee.Count == 0)
            {
                Erreur.ImportWhenListIsNull(this);
                return;
            }
            Client c = this.Selected_Client();
            if (c == null)
            {
                Avertissement.MustSelectElementInDataGrid(this);
                return;
            }
            string id = this.cboClientId.Text.Trim();
            if (id == string.Empty)
            {
                Erreur.Must_Enter_ID(this);
                return;
            }
            // A typed number needs confirmation, and so does the choice among several matches. A
            // single found number goes ahead without asking.
            if (this.chkOverride.Checked)
            {
                if (Questions.ClientIdOverride(this, id) != DialogResult.Yes)
                    return;
            }
            else if (this.cboClientId.Items.Count > 1)
            {
                if (Questions.VerifyIfGoodClientId(this, id) != DialogResult.Yes)
                    return;
            }

            // With no family file, an overridden number is reported as a bad number; otherwise the
            // warning names the tax year.
            string file = this.export.GetFamilyFile(this.requete.dtmax, id);
            if (file == string.Empty)
            {
                if (this.chkOverride.Checked)
                    Erreur.BadClientId(this, id);
                else
                    Avertissement.NoFileForThisClient(this, id, this.pref.taxyear.ToString());
                return;
            }
            // The relation comes from the host's CLIENT element. If that element is not found, an
            // empty text is passed to GetRelation.
            string type = Tools.GetRelation(Tools.GetInfoBetweenTags(this.Host_Client(id), "<RELATION>", "</RELATION>"));
            string year = this.pref.taxyear.ToString();
            string module = this.pref.module.ToString();

            string request;
            string info;
            // Any group other than "T5" or "T3", "T4" included, is built by Request_T4.
            switch (c.groupe)
            {
                case "T5":
                    var t5 = new Request_T5();
                    request = t5.Request(c, id, file, type, year, module);
                    info = t5.info;
                    break;
                case "T3":
                    var t3 = new Request_T3();
                    request = t3.Request(c, id, file, type, year, module);
                    info = t3.info;
                    break;
                default:
                    var t4 = new Request_T4();
                    request = t4.Request(c, id, file, type, year, module);
                    info = t4.info;
                    break;
            }
            this.lstInfo.Items.Clear();
            // Trailing newlines are trimmed first, so the list does not end with an empty line.
            this.lstInfo.Items.AddRange(info.TrimEnd('\n').Split('\n'));

            new Import(this).Imports(this.requete.dtmax, id, file, request);
        }
        #endregion

        #region language and closing
        private void Langue_Click(object sender, EventArgs e)
        {
            // Toggles between the two languages and keeps Global.PROG_LANGUE in step, then redraws
            // all the texts.
            this.pref.program_langue = this.pref.program_langue == "F" ? "E" : "F";
            Global.PROG_LANGUE = this.pref.program_langue == "E" ? Const.ENG : Const.FRA;
            this.language.Switch();
            // -- Mono repaints the new column headers only when asked
            this.data.Invalidate();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The screen choices are copied into the preferences before saving, and the session is
            // closed only after that.
            this.pref.GetPrefs(this);
            Fermer.Save_Config(this.pref);
            this.requete.Close();
        }
        #endregion
    }
}

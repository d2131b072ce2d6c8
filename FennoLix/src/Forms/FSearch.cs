/*
 * Searches for clients through the SDK connection held by the main form and lists each match as
 * one row of a four-column grid; double-clicking a row loads that client's family into the main
 * form. Find picks one of three routes from the typed text: a SIN lookup, a numeric id lookup, or
 * a last-name scan over every file in the module and tax-year folder. The SIN and name routes both
 * end in GetClientById, which reads a family's text, finds the client by its id attribute and adds
 * the row through PopulateDataGrid. Find runs a search only while requete.connexion_active is
 * true. Preferences, the export helper, the connection and the current client are all reached
 * through the main form.
 */
namespace FennoLix.Forms
{
    using System.Linq;
    using System.Windows.Forms;
    using System.ComponentModel;

    public class FSearch : Form
    {
        /// <summary>
        /// The main form given to the constructor; every SDK call, preference read and client
        /// change in this class goes through it.
        /// </summary>
        private readonly MainForm f;
        private IContainer components;
        public Label lblResearch;
        public TextBox txtResearch;
        public DataGridView dataClient;
        /// <summary>
        /// The four columns are added in the order id, last, first, sin; PopulateDataGrid fills
        /// cells by index, and GetInfo and Data_Sort_id rely on column 0 holding the id.
        /// </summary>
        private DataGridViewTextBoxColumn id;
        private DataGridViewTextBoxColumn last;
        private DataGridViewTextBoxColumn first;
        private DataGridViewTextBoxColumn sin;
        public Button btnClear;
        public Button btnOnline;
        public Button btnClose;
        public Button btnFind;
        public Label lblDataTitle;
        /// <summary>
        /// Hidden by the designer and shown only between OpenProgress and CloseProgress during a
        /// name scan.
        /// </summary>
        public ProgressBar progressClients;
        private Label lProgressClient;

        /// <summary>
        /// The form is stored before InitializeComponent runs. Language is not called here, so the
        /// designer's texts stay until Language runs.
        /// </summary>
        public FSearch(MainForm form1)
        {
            this.f = form1;
            this.InitializeComponent();
        }

        /// <summary>
        /// Button_Clear_Click reads neither of its arguments, so it is called with null sender and
        /// args.
        /// </summary>
        public void Reset()
        {
            this.Button_Clear_Click(null, null);
            // With no file path loaded, the client object is rebuilt; the " *" mark keeps the
            // unsaved-change flag visible on the title.
            if (this.f.client.fullpath == string.Empty)
            {
                this.f.client = new Clients.Client();
                this.f.Reset_Client_Info();
                if (this.f.fct.infochange)
                {
                    this.f.lblClient.Text += " *";
                }
            }
        }

        /// <summary>
        /// Only "E" selects English; any other value, including an empty one, gives the French
        /// texts.
        /// </summary>
        public void Language()
        {
            if (this.f.pref.program_langue == "E")
            {
                this.English();
                return;
            }
            this.French();
        }

        /// <summary>
        /// The loop stops at the grid's column count, so the label arrays may hold more entries
        /// than there are columns but never fewer.
        /// </summary>
        private void English()
        {
            this.Text = "Search";
            this.lblDataTitle.Text = "Client list (double click to select)";
            string[] headers = new string[] { "ID", "Last name", "First name", "SIN" };
            string[] tooltips = new string[] { "DT Max client identification number", "Client last name", "Client first name", "Client social insurance number" };
            // The label arrays have four entries, matching the four columns built in
            // InitializeComponent; a new column needs a label in both languages.
            for (int i = 0; i < this.dataClient.Columns.Count; i++)
            {
                this.dataClient.Columns[i].HeaderText = headers[i];
                this.dataClient.Columns[i].ToolTipText = tooltips[i];
            }
            this.lblResearch.Text = "Search by ID / SIN or Last name";
            this.btnClose.Text = "Close";
            this.btnFind.Text = "Find";
            this.btnClear.Text = "Clear";
            // The button text reflects the connection at the moment Language runs; nothing in this
            // class changes it when the connection state changes later.
            this.btnOnline.Text = (this.f.requete.connexion_active == true) ? "Connected" : "Logged out";
        }

        private void French()
        {
            this.Text = "Recherche";
            this.lblDataTitle.Text = "Liste des clients (double-cliquer pour sélectionner)";
            string[] headers = new string[] { "ID", "Nom de famille", "Prénom", "NAS" };
            string[] tooltips = new string[] { "Numéro DT Max du client", "Nom du client", "Prénom du client", "Numéro d'assurance social du client" };
            for (int i = 0; i < this.dataClient.Columns.Count; i++)
            {
                this.dataClient.Columns[i].HeaderText = headers[i];
                this.dataClient.Columns[i].ToolTipText = tooltips[i];
            }
            this.lblResearch.Text = "Recherche par ID, NAS ou Nom de famille";
            this.btnFind.Text = "Rechercher";
            this.btnClose.Text = "Fermer";
            this.btnClear.Text = "Effacer";
            this.btnOnline.Text = (this.f.requete.connexion_active == true) ? "Connecté" : "Déconnecté";
        }

        /// <summary>
        /// Text that neither matches the SIN pattern nor gives a positive id falls through to the
        /// name scan. The grid is emptied first, so each search shows only its own results.
        /// </summary>
        private void Find()
        {
            this.dataClient.Rows.Clear();
            this.dataClient.Update();
            if (this.f.requete.connexion_active == true)
            {
                // IntFromString gives the value that decides the id search below; the text is
                // tried as a SIN first, so a number matching the SIN pattern is never treated as
                // an id.
                int id = Utiles.Getting.IntFromString(this.txtResearch.Text);
                string sin = this.txtResearch.Text;
                // Empty text runs no search and shows no warning; only the box is cleared below.
                if (this.txtResearch.Text != string.Empty)
                {
                    System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(Utiles.Const.SIN);
                    if (r.IsMatch(sin) == true)
                    {
                        this.GetClientBySin(sin);
                    }
                    else if (id > 0)
                    {
                        this.GetClientById(id);
                    }
                    else
                    {
                        // Each file in the module and tax-year folder is one family, so the file
                        // count sets both the warning threshold and the progress bar's maximum.
                        string[] source = System.IO.Directory.GetFiles(this.f.pref.datapath + "T" + this.f.pref.module.ToString() + "\\" + this.f.pref.taxyear.ToString());
                        if (source.Length == 0)
                        {
                            Warnings.Avertissement.W11_DatabaseEmpty(this.f.pref.program_langue);
                        }
                        else if (source.Length > 1000)
                        {
                            // Above 1000 files the user must confirm, and the file count is passed
                            // so the dialog can show it; exactly 1000 files are scanned without
                            // asking.
                            if (Warnings.Dialogues.Q07_SearchByName(this.f.pref.program_langue, source.Length) == DialogResult.Yes)
                            {
                                this.GetClientByName(this.txtResearch.Text, source);
                            }
                        }
                        else
                        {
                            this.GetClientByName(this.txtResearch.Text, source);
                        }
                    }
                }
            }
            else
            {
                // When the connection is not open no lookup is tried, but the search box is still
                // emptied below.
                Warnings.Avertissement.W05_CannotGenerateClientList(this.f.pref.program_langue);
            }
            // The search box is emptied after every search, whether it found anything or not.
            this.txtResearch.Text = string.Empty;
        }

        /// <summary>
        /// Makes two SDK calls through the export helper: the id gives the family file's path, then
        /// the path gives the family's text. An empty path shows W02; empty text or a missing id
        /// attribute adds no row and shows no warning.
        /// </summary>
        private void GetClientById(int id)
        {
            string sourceFullPath = this.f.export.GetFamilyFile(this.f.requete.dtmax, id.ToString());
            if (sourceFullPath != string.Empty)
            {
                string familyinfo = this.f.export.GetFamilyInfo(this.f.requete.dtmax, sourceFullPath);
                if (familyinfo != string.Empty)
                {
                    // The tag is sought in an upper-cased copy so its case does not matter, and
                    // the resulting index is used on the original text.
                    string s = familyinfo.Substring(familyinfo.ToUpper().IndexOf("<CLIENT"));
                    // The exact id attribute is sought because a family file can hold several
                    // clients; reading tags from the start of the text would pick up another
                    // member's names.
                    int position = s.IndexOf("id=\"" + id.ToString() + "\"");
                    if (position > -1)
                    {
                        // After this cut, StringBetweenTags reads the first tags that follow this
                        // client's id attribute, which belong to this client.
                        s = s.Substring(position);
                        // Tag names are matched in the upper case written here.
                        string last = Utiles.Getting.StringBetweenTags(s, "<LASTNAME>", "</LASTNAME>");
                        string first = Utiles.Getting.StringBetweenTags(s, "<FIRSTNAME>", "</FIRSTNAME>");
                        string sin = Utiles.Getting.StringBetweenTags(s, "<SIN>", "</SIN>");
                        this.PopulateDataGrid(id, last, first, sin);
                    }
                }
            }
            else
            {
                Warnings.Avertissement.W02_CannotFoundId(this.f.pref.program_langue, id.ToString());
            }
        }

        /// <summary>
        /// The SIN route adds rows only through GetClientById, so a SIN is shown with the lookup's
        /// data, not with the typed text.
        /// </summary>
        private void GetClientBySin(string sin)
        {
            // Dashes are removed so "123-456-789" and "123456789" look up the same SIN.
            sin = sin.Replace("-", string.Empty);
            string id = this.f.export.GetClientID(this.f.requete.dtmax, sin, this.f.pref.program_langue);
            if (id != string.Empty)
            {
                // GetClientID may return several ids joined by commas when one SIN appears in more
                // than one family; each positive id adds its own row.
                string[] ids = id.Split(new char[] { ',' });
                if (ids.Length != 0)
                {
                    foreach (string item in ids)
                    {
                        // Pieces that do not give a positive id, such as an empty piece after a
                        // trailing comma, are skipped without a warning.
                        int clientid = Utiles.Getting.IntFromString(item);
                        if (clientid > 0)
                        {
                            this.GetClientById(clientid);
                        }
                    }
                }
            }
            else
            {
                // The warning shows the SIN without its dashes because sin was reassigned above.
                Warnings.Avertissement.W03_CannotFoundSin(this.f.pref.program_langue, sin);
            }
        }

        /// <summary>
        /// Scans every file passed by Find and adds a row for each client whose last name starts
        /// with name. Errors from one file or one client fragment are caught so the scan goes on
        /// with the rest.
        /// </summary>
        private void GetClientByName(string name, string[] filenames)
        {
            // Count on the array gives its length, which becomes the bar's maximum: one step per
            // file.
            this.OpenProgress(filenames.Count<string>());
            foreach (string filename in filenames)
            {
                // Files whose name contains "dtsum" are skipped but still counted, so
                // UpdateProgress below still runs for them and the bar reaches its maximum.
                if (!filename.ToLower().Contains("dtsum"))
                {
                    string familyinfo = string.Empty;
                    try
                    {
                        // A failure reading one file is swallowed and leaves familyinfo empty, so
                        // that file is skipped.
                        familyinfo = this.f.export.GetFamilyInfo(this.f.requete.dtmax, filename);
                    }
                    catch (System.Exception)
                    {
                    }
                    if ((familyinfo != string.Empty) && (familyinfo.ToUpper().IndexOf("<CLIENT") > -1))
                    {
                        // IndexOf("<CLIENT") is -1 when the text has no client element, so such
                        // a file is skipped by the condition above before Substring runs.
                        string clients = familyinfo.Substring(familyinfo.ToUpper().IndexOf("<CLIENT"));
                        // Splitting on the opening tag without its closing bracket keeps the
                        // attributes inside each piece.
                        string[] separator = new string[] { "<CLIENT" };
                        // Each split piece holds one client's attributes and tags, e.g. "<CLIENT
                        // id=\"12\"><LASTNAME>Roy</LASTNAME>..." becomes "
                        // id=\"12\"><LASTNAME>Roy</LASTNAME>...".
                        foreach (string s in clients.Split(separator, System.StringSplitOptions.RemoveEmptyEntries))
                        {
                            try
                            {
                                // IndexOf returns -1 when there is no id attribute, giving
                                // startIndex 3 and a bad Substring; the surrounding catch drops
                                // that fragment and the scan goes on with the next client.
                                int startIndex = s.IndexOf("id=\"") + 4;
                                int endIndex = s.IndexOf("\"", startIndex);
                                int id = Utiles.Getting.IntFromString(s.Substring(startIndex, endIndex - startIndex).Trim());
                                // Prefix match, not case sensitive: searching "ro" matches "Roy"
                                // and "Rousseau". A matching client is then read again by id so
                                // every grid row is built one way.
                                if (Utiles.Getting.StringBetweenTags(s, "<LASTNAME>", "</LASTNAME>").ToLower().StartsWith(name.ToLower()) == true)
                                {
                                    // Each match costs two more export calls, since GetClientById
                                    // fetches the family path and text again.
                                    this.GetClientById(id);
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                }
                this.UpdateProgress();
            }
            // The warning is shown only when the whole scan found nothing; rows from earlier
            // searches were already cleared by Find.
            if (this.dataClient.Rows.Count == 0)
            {
                // Only the typed name is passed to the warning; the file count is not.
                Warnings.Avertissement.W04_CannotFoundLast(this.f.pref.program_langue, name);
            }
            this.CloseProgress();
            // The sort goes through Data_Sort_id, so ids come out in numeric order.
            this.dataClient.Sort(this.dataClient.Columns[0], ListSortDirection.Ascending);
        }

        /// <summary>
        /// Names go through ReplaceUnicodeChar before display; the SIN and id are written as given.
        /// The search box is emptied once per added row.
        /// </summary>
        private void PopulateDataGrid(int id, string last, string first, string sin)
        {
            this.dataClient.AllowUserToAddRows = true;
            // Rows[0] exists only because AllowUserToAddRows was just set to true, which adds the
            // empty new-row placeholder; cloning it gives a row with the grid's four columns. It
            // is switched back off after the add so the placeholder never shows.
            DataGridViewRow row = (DataGridViewRow)this.dataClient.Rows[0].Clone();
            row.Cells[0].Value = id.ToString();
            row.Cells[1].Value = Utiles.Cleanup.ReplaceUnicodeChar(last);
            row.Cells[2].Value = Utiles.Cleanup.ReplaceUnicodeChar(first);
            row.Cells[3].Value = sin;
            // Rows.Add takes the clone, which carries cell values for all four columns.
            this.dataClient.Rows.Add(row);
            this.dataClient.AllowUserToAddRows = false;
            this.txtResearch.Text = string.Empty;
            // Update repaints the grid at once, so rows appear while a name scan is still running
            // on the UI thread.
            this.dataClient.Update();
        }

        /// <summary>
        /// Copies one family member's fields into the main form's text boxes. Inside the if, the
        /// local f is that member, and the form is still reached through this.f.
        /// </summary>
        private void SetClientInformation(string id)
        {
            // When the id is not in the family nothing is copied, but Client_Changed still runs.
            int index = this.f.client.famille.FindIndex(x => (x.id == id));
            if (index > -1)
            {
                Clients.Famille f = this.f.client.famille[index];
                this.f.txtClientId.Text = f.id;
                this.f.txtClientLast.Text = f.last;
                this.f.txtClientFirst.Text = f.first;
                this.f.txtClientSin.Text = f.sin;

                // Here only "F" chooses French; every other value takes the English relation and
                // status texts.
                if (this.f.pref.program_langue == "F")
                {
                    // Relation and status are computed from the whole form, not from the local
                    // member copied above.
                    this.f.txtClientRelation.Text = this.f.language.french.Get_Relation(this.f);
                    this.f.txtClientStatus.Text = this.f.language.french.Get_Status(this.f);
                }
                else
                {
                    this.f.txtClientRelation.Text = this.f.language.english.Get_Relation(this.f);
                    this.f.txtClientStatus.Text = this.f.language.english.Get_Status(this.f);
                }
            }
            this.f.fct.Client_Changed();
        }

        /// <summary>
        /// A cell whose Value is null gives an empty string instead of throwing on ToString.
        /// </summary>
        private string GetInfo(DataGridViewRow r, int index)
        {
            if (r.Cells[index].Value != null)
            {
                return r.Cells[index].Value.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Shows the bar and its label, and sizes the bar to the file count before the scan starts.
        /// </summary>
        private void OpenProgress(int filenumber)
        {
            this.lProgressClient.Visible = true;
            this.progressClients.Visible = true;
            this.progressClients.Text = string.Empty;
            try
            {
                // Setting Value before Maximum is reset can throw if 1 is outside the old range;
                // falling back to 0 keeps the bar usable.
                this.progressClients.Value = 1;
            }
            catch (System.Exception)
            {
                this.progressClients.Value = 0;
            }
            // Minimum is set before Maximum, and both before any Increment, so the bar counts from
            // 0 up to the file count.
            this.progressClients.Minimum = 0;
            this.progressClients.Maximum = filenumber;
            this.progressClients.Step = 1;
            // The label stays blank until the first UpdateProgress writes a percentage.
            this.lProgressClient.Text = "";
        }

        private void UpdateProgress()
        {
            // Increment keeps Value inside the Minimum and Maximum range, so extra calls cannot
            // push the bar past its end.
            this.progressClients.Increment(1);
            // Value over Maximum as a percentage, cut down to a whole number: 250 of 1000 files
            // shows "25%". Maximum is never 0 here because name search runs only when files exist.
            this.lProgressClient.Text = ((int)(((double)this.progressClients.Value / this.progressClients.Maximum) * 100)).ToString() + "%";
            // Refresh repaints at once; the scan runs on the UI thread, so the bar would not
            // redraw until it ended.
            this.progressClients.Refresh();
            this.lProgressClient.Refresh();
        }

        /// <summary>
        /// Only hides the bar and label; the next OpenProgress sets their values again.
        /// </summary>
        private void CloseProgress()
        {
            this.lProgressClient.Visible = false;
            this.progressClients.Visible = false;
        }

        /// <summary>
        /// Only shows the other form; btnOnline's text is not refreshed here.
        /// </summary>
        private void Button_Online_Click(object sender, System.EventArgs e)
        {
            this.f.fopen.Visible = true;
        }

        /// <summary>
        /// Besides clearing rows and the box, the title is reset to the plain word for the current
        /// language.
        /// </summary>
        private void Button_Clear_Click(object sender, System.EventArgs e)
        {
            this.dataClient.Rows.Clear();
            this.dataClient.Update();
            this.Text = (this.f.pref.program_langue == "F") ? "Recherche" : "Search";
            this.txtResearch.Text = string.Empty;
        }

        /// <summary>
        /// The form is hidden, not closed, so it and its grid rows remain for the next time it is
        /// shown.
        /// </summary>
        private void Button_Close_Click(object sender, System.EventArgs e)
        {
            this.Visible = false;
        }

        private void Button_Find_Click(object sender, System.EventArgs e)
        {
            this.Find();
        }

        /// <summary>
        /// Character 13 is the carriage return sent by the Enter key, so Enter runs the same search
        /// as the Find button.
        /// </summary>
        private void Search_Key(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)13)
            {
                this.Find();
            }
        }

        /// <summary>
        /// Runs on a double-click anywhere on the grid; with no rows nothing happens. The id comes
        /// from column 0 of the current row.
        /// </summary>
        private void Data_Click(object sender, System.EventArgs e)
        {
            bool proceed = true;
            if (this.dataClient.Rows.Count > 0)
            {
                string clientid = this.GetInfo(this.dataClient.CurrentRow, 0);
                // Confirmation is asked only when a different client is already loaded from a
                // file; Loosing_Data tells the dialog whether dependant rows would be lost.
                if (((this.f.client.id != string.Empty) && (clientid != this.f.client.id)) && ((this.f.client.fullpath != string.Empty) && (Warnings.Dialogues.Q01_ChangeClientInfo(this.f.pref.program_langue, this.Loosing_Data()) != DialogResult.Yes)))
                {
                    proceed = false;
                }
                if (proceed == true)
                {
                    // The family file path is looked up from the id first, then that file's text
                    // is read; both pass through the export helper.
                    string familyInfo = this.f.export.GetFamilyInfo(this.f.requete.dtmax, this.f.export.GetFamilyFile(this.f.requete.dtmax, clientid));
                    // Double-clicking the client already loaded refreshes it in place; any other
                    // id builds a new client.
                    if (clientid == this.f.client.id)
                    {
                        this.f.client.Update_Client(familyInfo, clientid);
                    }
                    else
                    {
                        this.f.client.New_Client(this.f, familyInfo, clientid);
                    }
                    // The family must be loaded before SetClientInformation, which looks the id up
                    // in client.famille.
                    this.SetClientInformation(clientid);
                    // These steps run after the family has been loaded and copied into the form,
                    // so they see the new client.
                    this.f.s04.fct.Set_Dependant_From_Family();
                    this.f.s04.Set_Title_Client();
                    this.f.fct.Tables_Changed();
                }
            }
        }

        /// <summary>
        /// Only column 0 is handled; for the other columns Handled stays false and the grid's
        /// default comparison applies.
        /// </summary>
        private void Data_Sort_id(object sender, DataGridViewSortCompareEventArgs e)
        {
            if (e.Column.Index == 0)
            {
                // Cells hold the id as a string, so the default comparison would order "10" before
                // "9"; parsing makes the order numeric. Every id cell is written from an int, so
                // the parse holds for rows added here.
                e.SortResult = int.Parse(e.CellValue1.ToString()).CompareTo(int.Parse(e.CellValue2.ToString()));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns true as soon as any row of s04's table has a non-empty "client" cell, and false
        /// when there is none or the table is empty.
        /// </summary>
        private bool Loosing_Data()
        {
            for (int i = 0; i < this.f.s04.data.Rows.Count; i++)
            {
                if (Utiles.Getting.StringFromCell(this.f.s04.data.Rows[i].Cells["client"]) != string.Empty)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// components is disposed only on an explicit Dispose, not from the finalizer; the base
        /// class then disposes the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ((disposing == true) && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires their events: Enter in the search box runs Search_Key, the
        /// grid's sort uses Data_Sort_id, a grid double-click runs Data_Click, and each button has
        /// its own click handler. The search box accepts at most 15 characters, and the window
        /// stays on top of other windows.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FSearch));
            this.lblResearch = new System.Windows.Forms.Label();
            this.txtResearch = new System.Windows.Forms.TextBox();
            this.dataClient = new System.Windows.Forms.DataGridView();
            this.id = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.last = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.first = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sin = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnOnline = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnFind = new System.Windows.Forms.Button();
            this.lblDataTitle = new System.Windows.Forms.Label();
            this.progressClients = new System.Windows.Forms.ProgressBar();
            this.lProgressClient = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataClient)).BeginInit();
            this.SuspendLayout();
            // lblResearch
            this.lblResearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblResearch.AutoSize = true;
            this.lblResearch.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblResearch.Location = new System.Drawing.Point(5, 187);
            this.lblResearch.Name = "lblResearch";
            this.lblResearch.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.lblResearch.Size = new System.Drawing.Size(104, 13);
            this.lblResearch.TabIndex = 219;
            this.lblResearch.Text = "Search - ID / Name";
            // txtResearch
            this.txtResearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtResearch.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtResearch.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtResearch.Location = new System.Drawing.Point(5, 206);
            this.txtResearch.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.txtResearch.MaxLength = 15;
            this.txtResearch.Name = "txtResearch";
            this.txtResearch.Size = new System.Drawing.Size(163, 16);
            this.txtResearch.TabIndex = 217;
            this.txtResearch.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtResearch.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Search_Key);
            // dataClient
            this.dataClient.AllowUserToAddRows = false;
            this.dataClient.AllowUserToDeleteRows = false;
            this.dataClient.AllowUserToResizeRows = false;
            this.dataClient.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataClient.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.ColumnHeader;
            this.dataClient.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataClient.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataClient.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.id,
            this.last,
            this.first,
            this.sin});
            this.dataClient.Location = new System.Drawing.Point(5, 35);
            this.dataClient.MultiSelect = false;
            this.dataClient.Name = "dataClient";
            this.dataClient.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.dataClient.RowHeadersVisible = false;
            this.dataClient.Size = new System.Drawing.Size(505, 149);
            this.dataClient.TabIndex = 216;
            this.dataClient.TabStop = false;
            this.dataClient.SortCompare += new System.Windows.Forms.DataGridViewSortCompareEventHandler(this.Data_Sort_id);
            this.dataClient.DoubleClick += new System.EventHandler(this.Data_Click);
            // id
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.BottomCenter;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 9F);
            dataGridViewCellStyle1.Format = "N0";
            dataGridViewCellStyle1.NullValue = null;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.id.DefaultCellStyle = dataGridViewCellStyle1;
            this.id.FillWeight = 50F;
            this.id.HeaderText = "ID";
            this.id.MaxInputLength = 8;
            this.id.MinimumWidth = 50;
            this.id.Name = "id";
            this.id.ReadOnly = true;
            this.id.ToolTipText = "DT Max client id";
            this.id.Width = 50;
            // last
            this.last.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.BottomLeft;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Segoe UI", 9F);
            dataGridViewCellStyle2.NullValue = null;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.last.DefaultCellStyle = dataGridViewCellStyle2;
            this.last.FillWeight = 200F;
            this.last.HeaderText = "Last name";
            this.last.Name = "last";
            // first
            this.first.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.BottomLeft;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Segoe UI", 9F);
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.first.DefaultCellStyle = dataGridViewCellStyle3;
            this.first.FillWeight = 200F;
            this.first.HeaderText = "First name";
            this.first.Name = "first";
            // sin
            this.sin.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.BottomCenter;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Segoe UI", 9F);
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.sin.DefaultCellStyle = dataGridViewCellStyle4;
            this.sin.HeaderText = "SIN";
            this.sin.Name = "sin";
            // btnClear
            this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClear.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClear.Location = new System.Drawing.Point(386, 199);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(124, 23);
            this.btnClear.TabIndex = 223;
            this.btnClear.Text = "Clear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.Button_Clear_Click);
            // btnOnline
            this.btnOnline.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOnline.BackColor = System.Drawing.Color.Maroon;
            this.btnOnline.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOnline.ForeColor = System.Drawing.Color.White;
            this.btnOnline.Location = new System.Drawing.Point(410, 5);
            this.btnOnline.Name = "btnOnline";
            this.btnOnline.Size = new System.Drawing.Size(100, 21);
            this.btnOnline.TabIndex = 222;
            this.btnOnline.Text = "Log in";
            this.btnOnline.UseVisualStyleBackColor = false;
            this.btnOnline.Click += new System.EventHandler(this.Button_Online_Click);
            // btnClose
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(386, 227);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(124, 23);
            this.btnClose.TabIndex = 221;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.Button_Close_Click);
            // btnFind
            this.btnFind.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnFind.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnFind.Location = new System.Drawing.Point(5, 227);
            this.btnFind.Name = "btnFind";
            this.btnFind.Size = new System.Drawing.Size(163, 23);
            this.btnFind.TabIndex = 220;
            this.btnFind.Text = "Find";
            this.btnFind.UseVisualStyleBackColor = true;
            this.btnFind.Click += new System.EventHandler(this.Button_Find_Click);
            // lblDataTitle
            this.lblDataTitle.AutoSize = true;
            this.lblDataTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDataTitle.Location = new System.Drawing.Point(8, 9);
            this.lblDataTitle.Name = "lblDataTitle";
            this.lblDataTitle.Size = new System.Drawing.Size(67, 17);
            this.lblDataTitle.TabIndex = 218;
            this.lblDataTitle.Text = "Client list";
            // progressClients
            this.progressClients.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressClients.Location = new System.Drawing.Point(193, 239);
            this.progressClients.Name = "progressClients";
            this.progressClients.Size = new System.Drawing.Size(175, 11);
            this.progressClients.TabIndex = 224;
            this.progressClients.Visible = false;
            // lProgressClient
            this.lProgressClient.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lProgressClient.AutoSize = true;
            this.lProgressClient.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lProgressClient.ForeColor = System.Drawing.Color.DarkGreen;
            this.lProgressClient.Location = new System.Drawing.Point(190, 223);
            this.lProgressClient.Name = "lProgressClient";
            this.lProgressClient.Size = new System.Drawing.Size(72, 13);
            this.lProgressClient.TabIndex = 225;
            this.lProgressClient.Text = "Progress bar";
            this.lProgressClient.Visible = false;
            // FSearch
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(515, 254);
            this.Controls.Add(this.lProgressClient);
            this.Controls.Add(this.progressClients);
            this.Controls.Add(this.lblResearch);
            this.Controls.Add(this.txtResearch);
            this.Controls.Add(this.dataClient);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.btnOnline);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnFind);
            this.Controls.Add(this.lblDataTitle);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FSearch";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Fsearch";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.dataClient)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}

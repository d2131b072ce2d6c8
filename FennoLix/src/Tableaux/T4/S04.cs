/*
 * Hosts the medical expense grid: loading rows, editing them, tracking unsaved changes and showing
 * the federal and provincial summary. Rows come from a file, a report, an Excel list or a blank
 * reset. Each path rebuilds the grid, gives every row the family-member choices and then snapshots
 * it into old_list and cur_list. Every edit, key command, sort or combo change ends in
 * Table_Changed. That method compares the snapshots and the saved combo indexes to set
 * data_change, then notifies the main form unless it is populating. Calculation is delegated to
 * S04_Calc, and row helpers to S04_Fct.
 */
namespace FennoLix.Tableaux.T4
{
    #region REFERENCES

    using Clients;
    using Contexts;
    using Forms;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using Utiles;
    using Warnings;

    #endregion

    /// <summary>
    /// Only the grid, the province and date combos, and the summary labels hold state here; the
    /// calc and fct helpers receive this control and read it back.
    /// </summary>
    public class S04 : UserControl
    {
        #region DECLARATIONS

        /// <summary>
        /// Main form that owns the client record, the preferences, the requester connection and the
        /// populate flag read throughout.
        /// </summary>
        private readonly MainForm f;
        private readonly S04_Langue langue;
        private readonly Comparatif comparatif;

        public Contexte menu;
        public Copie copie;
        public S04_Calc calc;
        public S04_Fct fct;

        /// <summary>
        /// Passed to S04_Fct when adding or removing rows; only the context menu's remove entry can
        /// change it, through a ref argument.
        /// </summary>
        public bool hasCloseRow;

        /// <summary>
        /// Province and date indexes as last loaded or saved; Table_Changed compares the current
        /// combo selections against them.
        /// </summary>
        public int old_prov_index;
        public int old_date_index;

        /// <summary>
        /// Last date index handled by Date_Changed, so selecting the same index again does nothing.
        /// </summary>
        public int cur_date_index;

        /// <summary>
        /// Set by Table_Changed to true when the province, the date or the grid content differs
        /// from the saved state.
        /// </summary>
        public bool data_change;
        /// <summary>
        /// Tracks whether the province combo text was non-empty, so Province_Changed reacts only
        /// when it switches between empty and filled.
        /// </summary>
        private bool isProv;

        /// <summary>
        /// Row index under the mouse, updated on CellMouseEnter and used by the context menu's date
        /// entry.
        /// </summary>
        private int mouselocation;

        /// <summary>
        /// Colnames array
        /// </summary>
        public string[] colnames = { "number", "client", "date", "export", "retailer", "description", "fed_amount", "que_amount", "total_fed", "total_pro" };

        /// <summary>
        /// Choices offered in each row's family-member combo; index 0 is always a blank entry, so a
        /// row can be left unassigned.
        /// </summary>
        public List<string> dependant = new List<string>();

        /// <summary>
        /// Grid snapshot at the last load or save; Table_Changed compares it with cur_list to
        /// detect edits.
        /// </summary>
        public List<string[]> old_list = new List<string[]>();

        /// <summary>
        /// Grid snapshot refreshed by Table_Changed; Sorting rebuilds the rows from it, so it must
        /// be current before a sort.
        /// </summary>
        public List<string[]> cur_list = new List<string[]>();

        /// <summary>
        /// One flag per column giving the direction of the next header-click sort; it starts true
        /// and flips after each sort.
        /// </summary>
        private bool[] isAscending;

        private IContainer components;
        internal Label tabletitle;
        public DataGridView data;
        public Button btnAddRow;
        public Button btnCancel;
        public Button btnCalcAll;
        public Label last_date;
        public Button btnImportFamille;
        public Label lvlProvRes;
        public ComboBox cboProvince;
        public Label lblLastDate;
        public ComboBox cboDate;
        public Label lblPerdu;
        public Label lblPropose;
        public Label lblReporte;
        public Label lblAmountProposeFed;
        public Label lblAmountPerduFed;
        public Label lblAmountReportFed;
        public Label lblSummary;
        private Label separator;
        public Label lblAmountProposePro;
        public Label lblAmountPerduPro;
        public Label lblAmountReportPro;
        public Label lblFed;
        public Label lblPro;
        internal Label lblClient;
        public Button btnRecalcul;
        public Panel pPerime;
        public Panel pPropose;
        public Panel pReporte;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewComboBoxColumn Column2;
        private DataGridViewTextBoxColumn Column3;
        private DataGridViewComboBoxColumn isExport;
        private DataGridViewTextBoxColumn Column4;
        private DataGridViewTextBoxColumn Column5;
        private DataGridViewTextBoxColumn Column6;
        private DataGridViewTextBoxColumn Column7;
        private DataGridViewTextBoxColumn Column8;
        private DataGridViewTextBoxColumn Column9;

        #endregion

        #region FUNCTIONS

        /// <summary>
        /// The order matters: calc must exist before Initialize_Page, which reads its colours, and
        /// fct must exist before rows are added. The 50 blank rows get combos holding only the
        /// blank dependant. Generate_Lists runs last, so the blank grid counts as unchanged.
        /// </summary>
        public S04(MainForm mainform)
        {
            Name = "S04";
            InitializeComponent();

            this.f = mainform;
            this.menu = new Contexte(4);

            this.fct = new S04_Fct(this.f, this);
            this.copie = new Copie();
            this.calc = new S04_Calc(this.f, this);
            this.langue = new S04_Langue();
            this.comparatif = new Comparatif();

            this.Initialize_Page();

            this.dependant.Add("");

            for (int i = 0; i < 50; i++)
            {
                this.data.Rows.Add(new DataGridViewRow());
                this.fct.Combo_Type(this.data, this.data.Rows.Count - 1, this.dependant, "client");
            }

            this.Language();
            this.Generate_Lists();
            this.Evenements();
        }

        /// <summary>
        /// Set specificity of GUI interface according of language.
        /// </summary>
        public void Language()
        {
            // Cell edit handlers are detached while the labels change and reattached at the end.
            this.Disable_Enable_Events(false);

            if (this.f.pref.program_langue == "F")
            {
                this.langue.French(this.f, this);
            }
            else
            {
                this.langue.English(this.f, this);
            }

            // Re-laid out because the text lengths differ between the two languages.
            this.fct.Resizing();

            this.Disable_Enable_Events(true);
        }

        /// <summary>
        /// Populate medical expense rows from a file.
        /// </summary>
        /// <param name="table">DataTable that contain all information of the medical expenses.</param>
        public void Populate_From_File(DataTable table)
        {
            // Events are muted during the bulk rebuild, so the row imports do not fire Cell_End
            // and Table_Changed for every cell.
            this.Disable_Enable_Events(false);
            this.calc.isCalc = false;

            this.Set_Title_Client();
            this.Set_Dependant();

            this.hasCloseRow = false;
            this.calc.isCalc = false;

            // Province and date selections come from the loaded client and are also stored as the
            // saved indexes, so the load itself is not seen as a change.
            this.old_prov_index = this.f.client.index_province;
            this.old_date_index = this.f.client.index_date;

            this.cboProvince.SelectedIndex = this.old_prov_index;
            this.cboDate.SelectedIndex = this.old_date_index;

            this.Reset_Summary();
            this.calc.Reset_Medical();
            this.data.Rows.Clear();

            // Every table row is imported; each grid row gets its dependant combo before its
            // values, so the client cell can take a listed name.
            for (int i = 0; i < table.Rows.Count; i++)
            {
                this.data.Rows.Add(new DataGridViewRow());
                this.fct.Combo_Type(this.data, this.data.Rows.Count - 1, this.dependant, "client");
                this.fct.Import_From_Datatable(this.data, table, i);
            }

            // Snapshots are taken after import, so the loaded rows become the baseline for change
            // detection.
            this.Generate_Lists();
            this.Disable_Enable_Events(true);
        }

        /// <summary>
        /// Populate medical expense rows from a report, keeping only those after the last medical date.
        /// </summary>
        /// <param name="table">DataTable that contain all information of the medical expenses.</param>
        public void Populate_From_Report(DataTable table)
        {
            this.Disable_Enable_Events(false);
            this.calc.isCalc = false;

            this.Set_Title_Client();
            this.Set_Dependant();

            this.hasCloseRow = false;
            this.calc.isCalc = false;

            this.old_prov_index = this.f.client.index_province;
            this.cboProvince.SelectedIndex = this.old_prov_index;

            this.Reset_Summary();
            this.calc.Reset_Medical();

            // Cut-off date: the client's stored medical date if there is one, otherwise the
            // selected date item with the tax year replaced by the year before; it stays empty
            // when neither exists.
            string medicaldate = string.Empty;

            if (this.f.client.med_date != string.Empty)
            {
                medicaldate = this.f.client.med_date;
            }
            else
            {
                if (this.f.client.index_date > -1)
                {
                    medicaldate = this.cboDate.Items[this.f.client.index_date].ToString().Replace(this.f.pref.taxyear.ToString(), (this.f.pref.taxyear - 1).ToString());
                }
            }

            this.data.Rows.Clear();

            for (int i = 0; i < table.Rows.Count; i++)
            {
                DataRow row = table.Rows[i];
                // With no cut-off every row is imported; otherwise only rows dated strictly after
                // it are kept, so a row on the cut-off date itself is skipped.
                bool is_to_import = true;

                if (medicaldate != string.Empty)
                {
                    DateTime d1 = Getting.Get_Date(row["date"].ToString());
                    DateTime d2 = Getting.Get_Date(medicaldate);
                    is_to_import = (d1 > d2) ? true : false;
                }

                if (is_to_import)
                {
                    this.data.Rows.Add(new DataGridViewRow());
                    this.fct.Combo_Type(this.data, this.data.Rows.Count - 1, this.dependant, "client");
                    this.fct.Import_From_Datatable(this.data, table, i);
                }
            }

            this.Generate_Lists();
            this.Disable_Enable_Events(true);
        }

        /// <summary>
        /// Populate a medical expense to row from a Excel file imported.
        /// </summary>
        /// <param name="liste">List of string array that contain information of medical expense from an Excel file.</param>
        public void Populate_From_Excel(List<string[]> liste)
        {
            // The Excel path is handled by S04_Populate, which receives both the main form and
            // this control.
            S04_Populate populate = new S04_Populate(this.f, this);
            populate.Populate_From_Excel(liste);
        }

        /// <summary>
        /// Returns the page to its constructed state: ascending sorts, no client, no combo
        /// selections, 50 blank rows and zeroed totals. It finishes with Table_Changed so the main
        /// form sees the reset.
        /// </summary>
        public void Reset_Table()
        {
            this.Disable_Enable_Events(false);

            for (int i = 0; i < this.isAscending.Length; i++)
            {
                this.isAscending[i] = true;
            }

            this.data.Rows.Clear();
            this.lblClient.Text = string.Empty;
            // The dependants are cleared before the blank rows are rebuilt, so their combos offer
            // only the blank entry.
            this.dependant.Clear();
            this.dependant.Add("");

            this.old_date_index = -1;
            this.old_prov_index = -1;

            // The date list is emptied, so a calculation needs new date items before cboDate can
            // select one again.
            this.cboDate.Items.Clear();
            this.cboProvince.SelectedIndex = this.old_prov_index;

            this.cboDate.Text = string.Empty;

            this.hasCloseRow = false;
            this.calc.isCalc = false;
            this.isProv = false;

            this.Reset_Summary();

            for (int i = 0; i < 50; i++)
            {
                this.data.Rows.Add(new DataGridViewRow());
                this.fct.Combo_Type(this.data, this.data.Rows.Count - 1, this.dependant, "client");
            }

            this.calc.Reset_Medical();
            this.Generate_Lists();
            this.Table_Changed();
            this.Disable_Enable_Events(true);
        }

        /// <summary>
        /// Shows the client's name and appends a spouse suffix in the program language. The suffix
        /// is added when the family has more than one member and the relation codes pair up. A
        /// client coded 1 needs a member coded 2 or 15, and a client coded 2 or 15 needs a member
        /// coded 1.
        /// </summary>
        public void Set_Title_Client()
        {
            this.lblClient.Text = f.client.first + " " + f.client.last;

            if (this.f.client.famille != null)
            {
                if (this.f.client.famille.Count > 1)
                {
                    bool spouse = false;

                    foreach (Famille famille in this.f.client.famille)
                    {
                        if (this.f.client.relation == "1")
                        {
                            if (famille.relation == "2" || famille.relation == "15")
                            {
                                spouse = true;
                            }
                        }
                        else
                        {
                            if (this.f.client.relation == "2" || this.f.client.relation == "15")
                            {
                                if (famille.relation == "1")
                                {
                                    spouse = true;
                                }
                            }
                        }
                    }

                    if (spouse)
                    {
                        if (this.f.pref.program_langue == "F")
                        {
                            this.lblClient.Text = this.lblClient.Text + " et Conjoint(e)";
                        }
                        else
                        {
                            this.lblClient.Text = this.lblClient.Text + " and Spouse";
                        }
                    }
                }
            }

            this.fct.Resizing();
        }

        /// <summary>
        /// Highlights the current cell and, if it is empty, opens it for editing at once so typing
        /// goes straight into it.
        /// </summary>
        public void Set_Focus()
        {
            this.data.ClearSelection();

            if (this.data.CurrentCell != null)
            {
                this.data.CurrentCell.Selected = true;

                if (this.data.CurrentCell.Value == null)
                {
                    this.data.BeginEdit(true);
                }
            }

            this.data.Focus();
        }

        /// <summary>
        /// Both snapshots and both saved indexes take the current state, so the following
        /// Table_Changed clears data_change unless the comparer reports otherwise.
        /// </summary>
        public void Table_Saved()
        {
            this.old_list = this.comparatif.Create_list(this.data);
            this.cur_list = this.comparatif.Create_list(this.data);

            this.old_date_index = this.cboDate.SelectedIndex;
            this.old_prov_index = this.cboProvince.SelectedIndex;

            this.Table_Changed();
        }

        /// <summary>
        /// Passing false detaches CellBeginEdit and CellEndEdit during programmatic grid rebuilds;
        /// passing true reattaches them.
        /// </summary>
        private void Disable_Enable_Events(bool isActive)
        {
            if (isActive)
            {
                this.cboDate.SelectedIndexChanged -= new EventHandler(this.Date_Changed);
                this.cboProvince.SelectedIndexChanged -= new EventHandler(this.Province_Changed);

                this.data.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.Cell_Begin);
                this.data.CellEndEdit += new DataGridViewCellEventHandler(this.Cell_End);
            }
            else
            {
                this.cboDate.SelectedIndexChanged += new EventHandler(this.Date_Changed);
                this.cboProvince.SelectedIndexChanged += new EventHandler(this.Province_Changed);

                this.data.CellBeginEdit -= new DataGridViewCellCancelEventHandler(Cell_Begin);
                this.data.CellEndEdit -= new DataGridViewCellEventHandler(Cell_End);
            }
        }

        /// <summary>
        /// Wires the combo, mouse, editing and key handlers; every context menu item shares
        /// Context_Click, which switches on the item index.
        /// </summary>
        private void Evenements()
        {
            this.cboProvince.SelectedIndexChanged += new EventHandler(this.Province_Changed);
            this.cboDate.SelectedIndexChanged += new EventHandler(this.Date_Changed);

            // Context menu of a row header (Mono raises no RowHeaderMouseClick, so the grid's click is used)
            this.data.MouseClick += (s, e) => { DataGridView.HitTestInfo hit = this.data.HitTest(e.X, e.Y); if (hit.Type == DataGridViewHitTestType.RowHeader) { this.Context_Open(s, new DataGridViewCellMouseEventArgs(-1, hit.RowIndex, e.X, e.Y, e)); } };
            // Runs each time an editing control opens, so Cell_Keypress can fit the key filter to
            // the cell's format.
            this.data.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.Cell_Keypress);
            this.data.KeyDown += new KeyEventHandler(this.Key_Down);

            for (int i = 0; i < this.menu.MenuItems.Count; i++)
            {
                this.menu.MenuItems[i].Click += new EventHandler(this.Context_Click);
            }
        }

        /// <summary>
        /// Both lists are built from the same grid, so right after this call the saved and current
        /// snapshots match.
        /// </summary>
        private void Generate_Lists()
        {
            this.old_list = this.comparatif.Create_list(this.data);
            this.cur_list = this.comparatif.Create_list(this.data);
        }

        /// <summary>
        /// Requires InitializeComponent to have created the ten columns, one per colnames entry,
        /// and calc to exist for the summary colours. Formats are set by name after renaming.
        /// Cell_Keypress later relies on the N2 and dd/MM/yyyy formats to choose its key filter.
        /// </summary>
        private void Initialize_Page()
        {
            this.isAscending = new bool[this.data.Columns.Count];

            for (int i = 0; i < this.data.Columns.Count; i++)
            {
                this.isAscending[i] = true;

                this.data.Columns[i].SortMode = DataGridViewColumnSortMode.Automatic;

                this.data.Columns[i].HeaderCell.Style.Alignment = DataGridViewContentAlignment.TopCenter;
                this.data.Columns[i].DefaultCellStyle.Font = new Font("Segoe UI", 8f, FontStyle.Bold, GraphicsUnit.Point, 0);

                // Only the description and federal amount columns stretch to fill spare width.
                if (i == 5 || i == 6)
                {
                    this.data.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                }
                else
                {
                    this.data.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                }

                this.data.Columns[i].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                this.data.Columns[i].Name = this.colnames[i];
            }

            this.data.Columns[this.colnames[0]].DefaultCellStyle.Format = "N0";
            this.data.Columns[this.colnames[2]].DefaultCellStyle.Format = "dd/MM/yyyy";
            this.data.Columns[this.colnames[6]].DefaultCellStyle.Format = "N2";
            this.data.Columns[this.colnames[7]].DefaultCellStyle.Format = "N2";
            this.data.Columns[this.colnames[8]].DefaultCellStyle.Format = "N2";
            this.data.Columns[this.colnames[9]].DefaultCellStyle.Format = "N2";

            // The page places itself in the main form's right panel, sized to it with a 10-pixel
            // margin, and stays hidden until shown.
            this.f.Split.Panel2.Controls.Add(this);

            this.Location = new Point(0, 10);
            this.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
            this.Font = new Font("Segoe UI", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.Size = new Size(f.Split.Panel2.Size.Width - 10, f.Split.Panel2.Size.Height - 10);
            this.TabIndex = 200;
            this.Visible = false;

            this.pPerime.BackColor = this.calc.red;
            this.pPropose.BackColor = this.calc.vert;
            this.pReporte.BackColor = this.calc.blue;

            this.lblAmountPerduFed.Text = "0.00";
            this.lblAmountPerduPro.Text = "0.00";
            this.lblAmountProposeFed.Text = "0.00";
            this.lblAmountProposePro.Text = "0.00";
            this.lblAmountReportFed.Text = "0.00";
            this.lblAmountReportPro.Text = "0.00";
        }

        /// <summary>
        /// Clears the row colouring done by the calculation and returns the six summary totals to
        /// zero.
        /// </summary>
        private void Reset_Summary()
        {
            this.fct.Reset_Color();

            this.lblAmountPerduFed.Text = "0.00";
            this.lblAmountProposeFed.Text = "0.00";
            this.lblAmountReportFed.Text = "0.00";

            this.lblAmountPerduPro.Text = "0.00";
            this.lblAmountProposePro.Text = "0.00";
            this.lblAmountReportPro.Text = "0.00";
        }

        /// <summary>
        /// Rebuilds the dependant choices from the client's family. If the client's relation is
        /// unknown, it is taken from the family member with the same id. Clients coded 1, 2 or 15
        /// get every family member's first name; any other client gets only their own.
        /// </summary>
        private void Set_Dependant()
        {
            this.dependant.Clear();
            this.dependant.Add("");

            if (this.f.client.famille != null)
            {
                if (this.f.client.relation == null)
                {
                    this.f.client.relation = this.f.client.famille.Find(x => x.id == this.f.client.id).relation;
                }

                if (this.f.client.relation == "1" || this.f.client.relation == "2" || this.f.client.relation == "15")
                {
                    foreach (Famille famille in this.f.client.famille)
                    {
                        this.dependant.Add(famille.first);
                    }
                }
                else
                {
                    this.dependant.Add(this.f.client.first);
                }


            }
        }

        /// <summary>
        /// Province and date changes count only if the old or new index is above 0. Going from -1
        /// to 0, for example, is not a change, but going from 0 to 2 is. The grid snapshots are
        /// compared only when neither combo changed.
        /// </summary>
        private void Table_Changed()
        {
            cur_list = this.comparatif.Create_list(this.data);
            this.data_change = false;

            if (old_prov_index != cboProvince.SelectedIndex)
            {
                if (old_prov_index > 0 || cboProvince.SelectedIndex > 0)
                {
                    data_change = true;
                }
            }

            if (data_change == false)
            {
                if (old_date_index != cboDate.SelectedIndex)
                {
                    if (old_date_index > 0 || cboDate.SelectedIndex > 0)
                    {
                        data_change = true;
                    }
                }
            }

            if (data_change == false)
            {
                if (this.comparatif.Compare(this.old_list, this.cur_list) == true)
                {
                    data_change = true;
                }
            }

            // While the main form is populating, the main form is not notified.
            if (this.f.fct.isPopulate == false)
            {
                this.f.fct.Tables_Changed();
            }
        }

        /// <summary>
        /// Process a command Key
        /// </summary>
        /// <param name="msg">A command Message</param>
        /// <param name="keyData">A key keydata</param>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Ctrl+1 adds a row, passing hasCloseRow and false. Ctrl+Shift+1 passes true instead.
            // Ctrl+D removes the current row. The key is always passed on to the base method
            // afterwards.
            bool change = false;

            if (keyData == (Keys.D1 | Keys.Control))
            {
                this.fct.Row_Addition(this.data, this.hasCloseRow, false, this.dependant);
                change = true;
            }
            else if (keyData == (Keys.D1 | Keys.Shift | Keys.Control))
            {
                this.fct.Row_Addition(this.data, this.hasCloseRow, true, this.dependant);
                change = true;
            }
            else if (keyData == (Keys.D | Keys.Control))
            {
                if (this.data.Rows.Count > 0 && this.data.CurrentRow != null)
                {
                    this.data.Rows.RemoveAt(this.data.CurrentRow.Index);
                    change = true;
                }
            }

            if (change == true)
            {
                this.Table_Changed();
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The button always passes false for hasCloseRow, unlike the keyboard and menu paths.
        /// </summary>
        private void Button_Add(object sender, EventArgs e)
        {
            this.fct.Row_Addition(this.data, false, false, this.dependant);
            this.Table_Changed();
        }

        /// <summary>
        /// Runs a calculation with no date. Date_Changed is detached around it, so any date
        /// selection made during the calculation does not start a second one.
        /// </summary>
        private void Button_Best(object sender, EventArgs e)
        {
            this.cboDate.SelectedIndexChanged -= new EventHandler(this.Date_Changed);

            this.fct.Reset_Color();
            this.calc.Calcul(string.Empty);

            this.cboDate.SelectedIndexChanged += new EventHandler(this.Date_Changed);
        }

        /// <summary>
        /// Recalculates for the chosen date; with no date text nothing happens and the summary
        /// keeps its values.
        /// </summary>
        private void Button_Calc(object sender, EventArgs e)
        {
            if (this.cboDate.Text != string.Empty)
            {
                this.Reset_Summary();
                this.calc.Calcul(this.cboDate.Text);
            }
        }

        /// <summary>
        /// Drops the calculation state and totals, so edits and sorts never leave results that no
        /// longer match the rows.
        /// </summary>
        private void Button_Cancel(object sender, EventArgs e)
        {
            this.Reset_Summary();
            this.calc.isCalc = false;
            this.Table_Changed();
        }

        /// <summary>
        /// Loads the family from the database only when a connection is active and the client has
        /// an id. The result is used only if it contains a member matching the client's id and SIN;
        /// otherwise a warning is shown.
        /// </summary>
        private void Button_Family(object sender, EventArgs e)
        {
            if (this.f.requete.connexion_active == true)
            {
                if (this.f.client.id == string.Empty)
                {
                    Avertissement.W02_CannotFoundId(this.f.pref.program_langue, this.f.client.id);
                }
                else
                {
                    List<Famille> result = Getting.Get_Family_Members(this.f);

                    if (result != null && result.FindIndex(x => x.id == this.f.client.id && x.sin == this.f.client.sin) > -1)
                    {
                        this.f.client.famille = result;
                        this.fct.Set_Dependant_From_Family();

                        this.Table_Changed();
                    }
                    else
                    {
                        Avertissement.W20_Database_Not_Associate_For_This_Client(this.f.pref.program_langue);
                    }
                }
            }
            else
            {
                Avertissement.W19_Database_Not_Connected_For_This_Client(this.f.pref.program_langue);
            }
        }

        /// <summary>
        /// Opening the family-member column for a client with an id but no loaded family shows a
        /// prompt to fetch the family first.
        /// </summary>
        private void Cell_Begin(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (e.ColumnIndex == 1)
            {
                if (this.f.client.id != string.Empty)
                {
                    if (this.f.client.famille == null)
                    {
                        Informations.I02_Fill_Family_Members(this.f.pref.program_langue);
                    }
                }
            }
        }

        /// <summary>
        /// An edit clears any shown calculation first. A correctly formatted amount in column 6 or
        /// 7 is then passed to S04_Fct along with the cell's previous value, but only when the
        /// province gives a jurisdiction above 0. Row numbers are redone afterwards.
        /// </summary>
        private void Cell_End(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewCell currentcell = this.data.Rows[e.RowIndex].Cells[e.ColumnIndex];

            if (this.calc.isCalc)
            {
                this.Button_Cancel(null, null);
            }

            if (currentcell.Value != null)
            {
                if (!Getting.IsBadFormat(currentcell, this.data.Columns[e.ColumnIndex].DefaultCellStyle.Format, this.f.pref.taxyear, this.f.pref.program_langue))
                {
                    int colindex = e.ColumnIndex;

                    if (colindex == 6 || colindex == 7)
                    {
                        if (this.calc.GetJurisdiction(this.cboProvince) > 0)
                        {
                            this.fct.Fed_Prov_Amount(this.data.Rows[e.RowIndex], colindex, this.fct.old_value);
                        }
                    }
                }
            }

            this.fct.Numerotation(this.data);

            this.Table_Changed();
        }

        /// <summary>
        /// Read-only cells, such as the row number and the two totals, are skipped with a Tab. A
        /// row count differing from the current snapshot, as after a row is added outside the
        /// handlers, triggers Table_Changed.
        /// </summary>
        private void Cell_Enter(object sender, DataGridViewCellEventArgs e)
        {
            if (this.data.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly)
            {
                SendKeys.Send("{tab}");
            }

            if (this.f.fct.isPopulate == false)
            {
                if (this.data.Rows.Count != this.cur_list.Count)
                {
                    this.Table_Changed();
                }
            }
        }

        /// <summary>
        /// Columns 1 and 3 are combo box columns whose editing control is not a text box, so the
        /// cast is skipped for them. Both filters are removed before one is added back, so a reused
        /// editing control never stacks handlers.
        /// </summary>
        private void Cell_Keypress(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (this.data.CurrentCell.ColumnIndex != 1 && this.data.CurrentCell.ColumnIndex != 3)
            {
                DataGridViewTextBoxEditingControl tbox = (DataGridViewTextBoxEditingControl)e.Control;

                tbox.KeyPress -= new KeyPressEventHandler(Key_Evenement.IsDate_Keypress);
                tbox.KeyPress -= new KeyPressEventHandler(Key_Evenement.IsNumber_Keypress);

                if (e.CellStyle.Format == "N4" || e.CellStyle.Format == "N2")
                {
                    tbox.KeyPress += new KeyPressEventHandler(Key_Evenement.IsNumber_Keypress);
                }
                else if (e.CellStyle.Format == "n4" || e.CellStyle.Format == "n2")
                {
                    tbox.KeyPress += new KeyPressEventHandler(Key_Evenement.IsNumber_Keypress);
                }
                else if (e.CellStyle.Format == "dd/MM/yyyy")
                {
                    tbox.KeyPress += new KeyPressEventHandler(Key_Evenement.IsDate_Keypress);
                }
                else if (e.CellStyle.Format == "dd-MM-yyyy")
                {
                    tbox.KeyPress += new KeyPressEventHandler(Key_Evenement.IsDate_Keypress);
                }
            }
        }

        private void Key_Down(object sender, KeyEventArgs e)
        {
            // Column 0 holds the generated row number, so copy, paste and delete are ignored
            // there.
            if (this.data.Rows.Count > 0)
            {
                int colindex = this.data.CurrentCell.ColumnIndex;

                if (colindex != 0)
                {
                    if (e.Control && e.KeyCode == Keys.C)
                    {
                        copie.SetCopy(this.data);
                    }
                    else if (e.Control && e.KeyCode == Keys.V)
                    {
                        // A pasted value that fails the column's format check is blanked, and its
                        // error text is cleared.
                        if (copie.SetPaste(this.data) == true)
                        {
                            if (Getting.IsBadFormat(this.data.CurrentCell, this.data.Columns[this.data.CurrentCell.ColumnIndex].DefaultCellStyle.Format, this.f.pref.taxyear, this.f.pref.program_langue))
                            {
                                this.data.CurrentCell.ErrorText = string.Empty;
                                this.data.CurrentCell.Value = string.Empty;
                            }

                            this.Table_Changed();
                        }
                    }
                    else if (e.KeyCode == Keys.Delete)
                    {
                        this.data.CurrentCell.ErrorText = string.Empty;
                        copie.SetDelete(this.data);

                        // Deleting either amount clears both the federal and the Quebec amount of
                        // the row, so one is never left without the other.
                        if (colindex == 6 || colindex == 7)
                        {
                            this.data.CurrentRow.Cells[6].Value = null;
                            this.data.CurrentRow.Cells[7].Value = null;
                        }

                        this.fct.Numerotation(this.data);
                        this.Table_Changed();
                    }
                }
            }
        }

        /// <summary>
        /// Only a right click on a row header opens the menu, which the MouseClick handler builds
        /// from a header hit test.
        /// </summary>
        private void Context_Open(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.data.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
                this.menu.Show(this.data, new Point(e.X, e.Y));
            }
        }

        /// <summary>
        /// Item 0 adds a row with hasCloseRow and true, and item 1 removes one. Item 3 runs a
        /// calculation for the date of the row last under the mouse. Only the add and remove items
        /// mark the table as changed afterwards.
        /// </summary>
        private void Context_Click(object sender, EventArgs e)
        {
            MenuItem item = (MenuItem)sender;

            switch (item.Index)
            {
                case 0: this.fct.Row_Addition(this.data, this.hasCloseRow, true, this.dependant); break;
                case 1: this.fct.Row_Removed(this.data, ref this.hasCloseRow); break;

                case 3:
                    {
                        string datestr = Getting.StringFromCell(data.Rows[mouselocation].Cells["date"]);

                        if (datestr != string.Empty)
                        {
                            // Dashes become slashes to match the date items; a date missing from
                            // the list shows the warning for dates outside the tax year.
                            int select = this.cboDate.Items.IndexOf(datestr.Replace("-", "/"));

                            if (select > -1)
                            {
                                this.cboDate.SelectedIndex = select;
                                this.Button_Calc(sender, e);
                            }
                            else
                            {
                                Avertissement.W22_DateNotInsideTaxyear(this.f.pref.program_langue, this.f.pref.taxyear.ToString());
                            }
                        }
                    }
                    break;
            }

            if (item.Index == 0 || item.Index == 1)
            {
                this.Table_Changed();
            }
        }

        private void Data_Mouse(object sender, DataGridViewCellEventArgs location)
        {
            this.mouselocation = location.RowIndex;
        }

        /// <summary>
        /// Acts only when the province text switches between empty and filled. Choosing a province
        /// above index 0 copies each empty Quebec amount from the federal one, so a federal 120.00
        /// also fills Quebec with 120.00. Clearing it removes Quebec amounts equal to the federal
        /// one, while a Quebec 90.00 beside 120.00 stays.
        /// </summary>
        private void Province_Changed(object sender, EventArgs e)
        {
            if (this.f.fct.isPopulate == false)
            {
                bool change = false;

                if (isProv)
                {
                    if (this.cboProvince.Text == string.Empty)
                    {
                        change = true;
                        isProv = false;
                    }
                }
                else if (this.cboProvince.Text != string.Empty)
                {
                    change = true;
                    isProv = true;
                }

                if (change)
                {
                    for (int i = 0; i < this.data.RowCount; i++)
                    {
                        DataGridViewCell cfed = this.data.Rows[i].Cells["fed_amount"];
                        DataGridViewCell cpro = this.data.Rows[i].Cells["que_amount"];

                        double mfed = Getting.DoubleFromCell(cfed);
                        double mpro = Getting.DoubleFromCell(cpro);

                        if (this.cboProvince.SelectedIndex > 0)
                        {
                            if (cpro.Value == null)
                            {
                                cpro.Value = cfed.Value;
                            }
                            else if (cpro.Value.ToString() == string.Empty)
                            {
                                cpro.Value = cfed.Value;
                            }
                        }
                        else
                        {
                            if (cfed.Value != null)
                            {
                                if (mfed == mpro)
                                {
                                    cpro.Value = null;
                                }
                            }
                        }
                    }

                    this.Table_Changed();
                }
            }
        }

        /// <summary>
        /// The recalculation happens only when a calculation is already shown, so picking a date
        /// alone just clears the colours.
        /// </summary>
        private void Date_Changed(object sender, EventArgs e)
        {
            if (this.cboDate.SelectedIndex != this.cur_date_index)
            {
                this.cur_date_index = this.cboDate.SelectedIndex;

                this.fct.Reset_Color();

                if (this.calc.isCalc)
                {
                    this.calc.Calcul(this.cboDate.SelectedItem.ToString());
                }

                this.Table_Changed();
            }
        }

        /// <summary>
        /// The direction is read before the sort and flipped after it: the first click sorts with
        /// true, the next with false. Button_Cancel refreshes cur_list through Table_Changed, so
        /// the sort uses the current rows.
        /// </summary>
        private void Order_Rows(object sender, DataGridViewCellMouseEventArgs e)
        {
            bool isSelect = isAscending[e.ColumnIndex];

            this.Button_Cancel(null, null);
            this.Sorting(isSelect, e.ColumnIndex);

            this.isAscending[e.ColumnIndex] = !this.isAscending[e.ColumnIndex];
        }

        /// <summary>
        /// Rows are rebuilt from the cur_list snapshot, not from the live grid. Each new row gets
        /// its dependant combo before Medic.SetRows fills it.
        /// </summary>
        public void Sorting(bool isOrder, int colindex)
        {
            S04_Sorting s04_sorting = new S04_Sorting();
            List<Medic> medics = s04_sorting.Sorting(cur_list, colindex, isOrder);

            this.Disable_Enable_Events(false);

            this.data.Rows.Clear();

            for (int i = 0; i < medics.Count; i++)
            {
                this.data.Rows.Add(new DataGridViewRow());
                this.fct.Combo_Type(this.data, this.data.Rows.Count - 1, this.dependant, "client");
                medics[i].SetRows(this.data.Rows[i]);
            }
            
            this.Table_Changed();
            this.Disable_Enable_Events(true);
        }

        #endregion

        #region DESIGNER

        /// <summary>
        /// Releases the designer component container, if one was created, before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the ten grid columns in colnames order, the buttons, the combos and the three
        /// coloured summary panels. The grid disallows user-added rows, so rows come only from
        /// code. The Not Export column offers a blank entry or X, and the Quebec column's null
        /// display value is null.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle amountStyle = new DataGridViewCellStyle();
            this.data = new DataGridView();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewComboBoxColumn();
            this.Column3 = new DataGridViewTextBoxColumn();
            this.isExport = new DataGridViewComboBoxColumn();
            this.Column4 = new DataGridViewTextBoxColumn();
            this.Column5 = new DataGridViewTextBoxColumn();
            this.Column6 = new DataGridViewTextBoxColumn();
            this.Column7 = new DataGridViewTextBoxColumn();
            this.Column8 = new DataGridViewTextBoxColumn();
            this.Column9 = new DataGridViewTextBoxColumn();
            this.tabletitle = new Label();
            this.btnAddRow = new Button();
            this.btnCancel = new Button();
            this.btnCalcAll = new Button();
            this.last_date = new Label();
            this.btnImportFamille = new Button();
            this.cboProvince = new ComboBox();
            this.lvlProvRes = new Label();
            this.lblLastDate = new Label();
            this.cboDate = new ComboBox();
            this.lblPerdu = new Label();
            this.lblPropose = new Label();
            this.lblReporte = new Label();
            this.lblAmountProposeFed = new Label();
            this.lblAmountPerduFed = new Label();
            this.lblAmountReportFed = new Label();
            this.lblSummary = new Label();
            this.separator = new Label();
            this.lblAmountProposePro = new Label();
            this.lblAmountPerduPro = new Label();
            this.lblAmountReportPro = new Label();
            this.lblFed = new Label();
            this.lblPro = new Label();
            this.lblClient = new Label();
            this.btnRecalcul = new Button();
            this.pPerime = new Panel();
            this.pPropose = new Panel();
            this.pReporte = new Panel();
            ((ISupportInitialize)(this.data)).BeginInit();
            this.pPerime.SuspendLayout();
            this.pPropose.SuspendLayout();
            this.pReporte.SuspendLayout();
            this.SuspendLayout();
            // 
            // data
            // 
            this.data.AllowUserToAddRows = false;
            this.data.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.data.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.data.Columns.AddRange(new DataGridViewColumn[] { this.Column1, this.Column2, this.Column3, this.isExport, this.Column4, this.Column5, this.Column6, this.Column7, this.Column8, this.Column9 });
            this.data.Location = new Point(3, 60);
            this.data.Name = "data";
            this.data.RowHeadersWidth = 51;
            this.data.Size = new Size(1096, 259);
            this.data.TabIndex = 1;
            this.data.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.Cell_Begin);
            this.data.CellEndEdit += new DataGridViewCellEventHandler(this.Cell_End);
            this.data.CellEnter += new DataGridViewCellEventHandler(this.Cell_Enter);
            this.data.CellMouseEnter += new DataGridViewCellEventHandler(this.Data_Mouse);
            this.data.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(this.Order_Rows);
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.Column1.FillWeight = 40f;
            this.Column1.Frozen = true;
            this.Column1.HeaderText = "#";
            this.Column1.MaxInputLength = 10000;
            this.Column1.MinimumWidth = 40;
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.Width = 40;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.Column2.DisplayStyleForCurrentCellOnly = true;
            this.Column2.FillWeight = 150f;
            this.Column2.FlatStyle = FlatStyle.Flat;
            this.Column2.Frozen = true;
            this.Column2.HeaderText = "Family members";
            this.Column2.MinimumWidth = 150;
            this.Column2.Name = "Column2";
            this.Column2.Resizable = DataGridViewTriState.True;
            this.Column2.SortMode = DataGridViewColumnSortMode.Automatic;
            this.Column2.Width = 150;
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.Column3.Frozen = true;
            this.Column3.HeaderText = "Date [dd-mm-yyyy]";
            this.Column3.MaxInputLength = 10;
            this.Column3.MinimumWidth = 100;
            this.Column3.Name = "Column3";
            this.Column3.Width = 125;
            // 
            // isExport
            // 
            this.isExport.DisplayStyleForCurrentCellOnly = true;
            this.isExport.FillWeight = 80f;
            this.isExport.FlatStyle = FlatStyle.Flat;
            this.isExport.HeaderText = "Not Export";
            this.isExport.Items.AddRange(new object[] { "", "X" });
            this.isExport.MinimumWidth = 80;
            this.isExport.Name = "isExport";
            this.isExport.Resizable = DataGridViewTriState.True;
            this.isExport.Width = 80;
            // 
            // Column4
            // 
            this.Column4.FillWeight = 200f;
            this.Column4.HeaderText = "Paid to";
            this.Column4.MaxInputLength = 30;
            this.Column4.MinimumWidth = 200;
            this.Column4.Name = "Column4";
            this.Column4.Width = 200;
            // 
            // Column5
            // 
            this.Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.Column5.FillWeight = 300f;
            this.Column5.HeaderText = "Description";
            this.Column5.MaxInputLength = 30;
            this.Column5.MinimumWidth = 300;
            this.Column5.Name = "Column5";
            this.Column5.Width = 300;
            // 
            // Column6
            // 
            this.Column6.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.Column6.FillWeight = 80f;
            this.Column6.HeaderText = "Federal amount";
            this.Column6.MaxInputLength = 10;
            this.Column6.MinimumWidth = 80;
            this.Column6.Name = "Column6";
            this.Column6.Resizable = DataGridViewTriState.False;
            this.Column6.Width = 80;
            // 
            // Column7
            // 
            amountStyle.NullValue = null;
            this.Column7.DefaultCellStyle = amountStyle;
            this.Column7.FillWeight = 80f;
            this.Column7.HeaderText = "Quebec amount";
            this.Column7.MaxInputLength = 10;
            this.Column7.MinimumWidth = 80;
            this.Column7.Name = "Column7";
            this.Column7.Resizable = DataGridViewTriState.False;
            this.Column7.Width = 80;
            // 
            // Column8
            // 
            this.Column8.FillWeight = 80f;
            this.Column8.HeaderText = "Total Federal";
            this.Column8.MaxInputLength = 10;
            this.Column8.MinimumWidth = 80;
            this.Column8.Name = "Column8";
            this.Column8.ReadOnly = true;
            this.Column8.Resizable = DataGridViewTriState.False;
            this.Column8.Width = 80;
            // 
            // Column9
            // 
            this.Column9.FillWeight = 80f;
            this.Column9.HeaderText = "Total Provincial";
            this.Column9.MaxInputLength = 10;
            this.Column9.MinimumWidth = 80;
            this.Column9.Name = "Column9";
            this.Column9.ReadOnly = true;
            this.Column9.Resizable = DataGridViewTriState.False;
            this.Column9.Width = 80;
            // 
            // tabletitle
            // 
            this.tabletitle.Anchor = AnchorStyles.Top;
            this.tabletitle.AutoSize = true;
            this.tabletitle.Font = new Font("Segoe UI", 11.25f, FontStyle.Bold | FontStyle.Italic);
            this.tabletitle.Location = new Point(444, 11);
            this.tabletitle.Name = "tabletitle";
            this.tabletitle.Size = new Size(235, 20);
            this.tabletitle.TabIndex = 1;
            this.tabletitle.Text = "Table 4 - Medical reconciliation";
            // 
            // btnAddRow
            // 
            this.btnAddRow.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.btnAddRow.Font = new Font("Segoe UI", 8f);
            this.btnAddRow.Location = new Point(3, 325);
            this.btnAddRow.Name = "btnAddRow";
            this.btnAddRow.Size = new Size(1096, 28);
            this.btnAddRow.TabIndex = 10;
            this.btnAddRow.Text = "Add transaction";
            this.btnAddRow.UseVisualStyleBackColor = true;
            this.btnAddRow.Click += new EventHandler(this.Button_Add);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.Font = new Font("Segoe UI", 8f);
            this.btnCancel.Location = new Point(548, 423);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(160, 26);
            this.btnCancel.TabIndex = 23;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.Button_Cancel);
            // 
            // btnCalcAll
            // 
            this.btnCalcAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCalcAll.Font = new Font("Segoe UI", 8f);
            this.btnCalcAll.Location = new Point(382, 423);
            this.btnCalcAll.Name = "btnCalcAll";
            this.btnCalcAll.Size = new Size(160, 26);
            this.btnCalcAll.TabIndex = 22;
            this.btnCalcAll.Text = "Calcul";
            this.btnCalcAll.UseVisualStyleBackColor = true;
            this.btnCalcAll.Click += new EventHandler(this.Button_Best);
            // 
            // last_date
            // 
            this.last_date.AutoSize = true;
            this.last_date.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.last_date.Location = new Point(14, 152);
            this.last_date.Name = "last_date";
            this.last_date.Size = new Size(0, 16);
            this.last_date.TabIndex = 17;
            // 
            // btnImportFamille
            // 
            this.btnImportFamille.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnImportFamille.Font = new Font("Segoe UI", 8f);
            this.btnImportFamille.Location = new Point(939, 7);
            this.btnImportFamille.Name = "btnImportFamille";
            this.btnImportFamille.Size = new Size(160, 26);
            this.btnImportFamille.TabIndex = 31;
            this.btnImportFamille.Text = "Get family members";
            this.btnImportFamille.UseVisualStyleBackColor = true;
            this.btnImportFamille.Click += new EventHandler(this.Button_Family);
            // 
            // cboProvince
            // 
            this.cboProvince.FormattingEnabled = true;
            this.cboProvince.Location = new Point(8, 28);
            this.cboProvince.Margin = new Padding(2);
            this.cboProvince.Name = "cboProvince";
            this.cboProvince.Size = new Size(213, 21);
            this.cboProvince.TabIndex = 11;
            // 
            // lvlProvRes
            // 
            this.lvlProvRes.AutoSize = true;
            this.lvlProvRes.Location = new Point(5, 7);
            this.lvlProvRes.Margin = new Padding(2, 0, 2, 0);
            this.lvlProvRes.Name = "lvlProvRes";
            this.lvlProvRes.Size = new Size(110, 13);
            this.lvlProvRes.TabIndex = 46;
            this.lvlProvRes.Text = "Sélectionner province";
            // 
            // lblLastDate
            // 
            this.lblLastDate.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lblLastDate.AutoSize = true;
            this.lblLastDate.Font = new Font("Segoe UI", 8f);
            this.lblLastDate.Location = new Point(761, 402);
            this.lblLastDate.Name = "lblLastDate";
            this.lblLastDate.Size = new Size(53, 13);
            this.lblLastDate.TabIndex = 48;
            this.lblLastDate.Text = "Last date";
            // 
            // cboDate
            // 
            this.cboDate.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cboDate.FlatStyle = FlatStyle.Flat;
            this.cboDate.FormattingEnabled = true;
            this.cboDate.Location = new Point(731, 421);
            this.cboDate.Name = "cboDate";
            this.cboDate.Size = new Size(118, 21);
            this.cboDate.TabIndex = 21;
            // 
            // lblPerdu
            // 
            this.lblPerdu.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lblPerdu.AutoSize = true;
            this.lblPerdu.Font = new Font("Segoe UI", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblPerdu.ForeColor = Color.Black;
            this.lblPerdu.Location = new Point(3, 3);
            this.lblPerdu.Name = "lblPerdu";
            this.lblPerdu.Size = new Size(38, 13);
            this.lblPerdu.TabIndex = 50;
            this.lblPerdu.Text = "Perdu";
            // 
            // lblPropose
            // 
            this.lblPropose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lblPropose.AutoSize = true;
            this.lblPropose.Font = new Font("Segoe UI", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblPropose.ForeColor = Color.Black;
            this.lblPropose.Location = new Point(3, 3);
            this.lblPropose.Name = "lblPropose";
            this.lblPropose.Size = new Size(50, 13);
            this.lblPropose.TabIndex = 51;
            this.lblPropose.Text = "Proposé";
            // 
            // lblReporte
            // 
            this.lblReporte.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lblReporte.AutoSize = true;
            this.lblReporte.Font = new Font("Segoe UI", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblReporte.ForeColor = Color.Black;
            this.lblReporte.Location = new Point(3, 4);
            this.lblReporte.Name = "lblReporte";
            this.lblReporte.Size = new Size(42, 13);
            this.lblReporte.TabIndex = 52;
            this.lblReporte.Text = "Report";
            // 
            // lblAmountProposeFed
            // 
            this.lblAmountProposeFed.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lblAmountProposeFed.AutoSize = true;
            this.lblAmountProposeFed.Font = new Font("Segoe UI", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblAmountProposeFed.ForeColor = Color.Black;
            this.lblAmountProposeFed.Location = new Point(89, 3);
            this.lblAmountProposeFed.Name = "lblAmountProposeFed";
            this.lblAmountProposeFed.Size = new Size(37, 13);
            this.lblAmountProposeFed.TabIndex = 53;
            this.lblAmountProposeFed.Text = "$ 0.00";
            // 
            // lblAmountPerduFed
            // 
            this.lblAmountPerduFed.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lblAmountPerduFed.AutoSize = true;
            this.lblAmountPerduFed.Font = new Font("Segoe UI", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblAmountPerduFed.ForeColor = Color.Black;
            this.lblAmountPerduFed.Location = new Point(89, 3);
            this.lblAmountPerduFed.Name = "lblAmountPerduFed";
            this.lblAmountPerduFed.Size = new Size(37, 13);
            this.lblAmountPerduFed.TabIndex = 54;
            this.lblAmountPerduFed.Text = "$ 0.00";
            // 
            // lblAmountReportFed
            // 
            this.lblAmountReportFed.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lblAmountReportFed.AutoSize = true;
            this.lblAmountReportFed.Font = new Font("Segoe UI", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblAmountReportFed.ForeColor = Color.Black;
            this.lblAmountReportFed.Location = new Point(89, 4);
            this.lblAmountReportFed.Name = "lblAmountReportFed";
            this.lblAmountReportFed.Size = new Size(37, 13);
            this.lblAmountReportFed.TabIndex = 55;
            this.lblAmountReportFed.Text = "$ 0.00";
            // 
            // lblSummary
            // 
            this.lblSummary.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lblSummary.AutoSize = true;
            this.lblSummary.Font = new Font("Segoe UI", 9.75f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblSummary.ForeColor = SystemColors.ControlText;
            this.lblSummary.Location = new Point(867, 358);
            this.lblSummary.Name = "lblSummary";
            this.lblSummary.Size = new Size(70, 17);
            this.lblSummary.TabIndex = 56;
            this.lblSummary.Text = "Sommaire";
            // 
            // separator
            // 
            this.separator.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.separator.BorderStyle = BorderStyle.Fixed3D;
            this.separator.Location = new Point(383, 382);
            this.separator.Name = "separator";
            this.separator.Size = new Size(710, 2);
            this.separator.TabIndex = 58;
            // 
            // lblAmountProposePro
            // 
            this.lblAmountProposePro.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lblAmountProposePro.AutoSize = true;
            this.lblAmountProposePro.Font = new Font("Segoe UI", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblAmountProposePro.ForeColor = Color.Black;
            this.lblAmountProposePro.Location = new Point(156, 3);
            this.lblAmountProposePro.Name = "lblAmountProposePro";
            this.lblAmountProposePro.Size = new Size(37, 13);
            this.lblAmountProposePro.TabIndex = 59;
            this.lblAmountProposePro.Text = "$ 0.00";
            // 
            // lblAmountPerduPro
            // 
            this.lblAmountPerduPro.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lblAmountPerduPro.AutoSize = true;
            this.lblAmountPerduPro.Font = new Font("Segoe UI", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblAmountPerduPro.ForeColor = Color.Black;
            this.lblAmountPerduPro.Location = new Point(156, 3);
            this.lblAmountPerduPro.Name = "lblAmountPerduPro";
            this.lblAmountPerduPro.Size = new Size(37, 13);
            this.lblAmountPerduPro.TabIndex = 60;
            this.lblAmountPerduPro.Text = "$ 0.00";
            // 
            // lblAmountReportPro
            // 
            this.lblAmountReportPro.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lblAmountReportPro.AutoSize = true;
            this.lblAmountReportPro.Font = new Font("Segoe UI", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblAmountReportPro.ForeColor = Color.Black;
            this.lblAmountReportPro.Location = new Point(156, 4);
            this.lblAmountReportPro.Name = "lblAmountReportPro";
            this.lblAmountReportPro.Size = new Size(37, 13);
            this.lblAmountReportPro.TabIndex = 61;
            this.lblAmountReportPro.Text = "$ 0.00";
            // 
            // lblFed
            // 
            this.lblFed.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lblFed.AutoSize = true;
            this.lblFed.Font = new Font("Segoe UI", 9.75f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblFed.ForeColor = SystemColors.ControlText;
            this.lblFed.Location = new Point(959, 358);
            this.lblFed.Name = "lblFed";
            this.lblFed.Size = new Size(53, 17);
            this.lblFed.TabIndex = 62;
            this.lblFed.Text = "Fédéral";
            // 
            // lblPro
            // 
            this.lblPro.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lblPro.AutoSize = true;
            this.lblPro.Font = new Font("Segoe UI", 9.75f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblPro.ForeColor = SystemColors.ControlText;
            this.lblPro.Location = new Point(1026, 358);
            this.lblPro.Name = "lblPro";
            this.lblPro.Size = new Size(69, 17);
            this.lblPro.TabIndex = 63;
            this.lblPro.Text = "Provincial";
            // 
            // lblClient
            // 
            this.lblClient.Anchor = AnchorStyles.Top;
            this.lblClient.AutoSize = true;
            this.lblClient.Font = new Font("Segoe UI", 11.25f, FontStyle.Bold | FontStyle.Italic);
            this.lblClient.Location = new Point(503, 37);
            this.lblClient.Name = "lblClient";
            this.lblClient.Size = new Size(0, 20);
            this.lblClient.TabIndex = 64;
            // 
            // btnRecalcul
            // 
            this.btnRecalcul.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnRecalcul.Font = new Font("Segoe UI", 8f);
            this.btnRecalcul.Location = new Point(382, 392);
            this.btnRecalcul.Name = "btnRecalcul";
            this.btnRecalcul.Size = new Size(326, 26);
            this.btnRecalcul.TabIndex = 65;
            this.btnRecalcul.Text = "Calcul";
            this.btnRecalcul.UseVisualStyleBackColor = true;
            this.btnRecalcul.Click += new EventHandler(this.Button_Calc);
            // 
            // pPerime
            // 
            this.pPerime.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.pPerime.Controls.Add(this.lblPerdu);
            this.pPerime.Controls.Add(this.lblAmountPerduFed);
            this.pPerime.Controls.Add(this.lblAmountPerduPro);
            this.pPerime.Location = new Point(870, 387);
            this.pPerime.Name = "pPerime";
            this.pPerime.Size = new Size(223, 20);
            this.pPerime.TabIndex = 66;
            // 
            // pPropose
            // 
            this.pPropose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.pPropose.Controls.Add(this.lblPropose);
            this.pPropose.Controls.Add(this.lblAmountProposeFed);
            this.pPropose.Controls.Add(this.lblAmountProposePro);
            this.pPropose.Location = new Point(870, 410);
            this.pPropose.Name = "pPropose";
            this.pPropose.Size = new Size(223, 20);
            this.pPropose.TabIndex = 67;
            // 
            // pReporte
            // 
            this.pReporte.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.pReporte.Controls.Add(this.lblReporte);
            this.pReporte.Controls.Add(this.lblAmountReportFed);
            this.pReporte.Controls.Add(this.lblAmountReportPro);
            this.pReporte.Location = new Point(870, 432);
            this.pReporte.Name = "pReporte";
            this.pReporte.Size = new Size(223, 20);
            this.pReporte.TabIndex = 68;
            // 
            // S04
            // 
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pReporte);
            this.Controls.Add(this.pPropose);
            this.Controls.Add(this.pPerime);
            this.Controls.Add(this.btnRecalcul);
            this.Controls.Add(this.lblClient);
            this.Controls.Add(this.lblPro);
            this.Controls.Add(this.lblFed);
            this.Controls.Add(this.separator);
            this.Controls.Add(this.lblSummary);
            this.Controls.Add(this.cboDate);
            this.Controls.Add(this.lblLastDate);
            this.Controls.Add(this.lvlProvRes);
            this.Controls.Add(this.cboProvince);
            this.Controls.Add(this.btnImportFamille);
            this.Controls.Add(this.btnCalcAll);
            this.Controls.Add(this.last_date);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnAddRow);
            this.Controls.Add(this.tabletitle);
            this.Controls.Add(this.data);
            this.Name = "S04";
            this.Size = new Size(1102, 455);
            ((ISupportInitialize)(this.data)).EndInit();
            this.pPerime.ResumeLayout(false);
            this.pPerime.PerformLayout();
            this.pPropose.ResumeLayout(false);
            this.pPropose.PerformLayout();
            this.pReporte.ResumeLayout(false);
            this.pReporte.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}

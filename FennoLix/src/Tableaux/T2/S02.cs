/*
 * Edits one security's transaction history as a grid: an opening row, optionally a single closing
 * row at the end, and buy, sell, split and reverse rows between them. Rows come from a
 * string-array list, a saved DataTable or a multi-year report table, and each loader rebuilds the
 * grid, runs S02_Calc over it and resets the change baseline. Every user action (cell edit, paste,
 * delete, row add or remove, label rename) ends in Table_Changed, which recalculates, snapshots
 * the grid into cur_list, compares it with old_list to set data_change and tells the main form.
 * Row-building details are delegated to S02_Fct, and the shared flag hasCloseRow must stay in step
 * with whether a closing row exists. Initialize_Page must run before any row code, because
 * everything else addresses columns by the names it assigns.
 */
namespace FennoLix.Tableaux.T2
{
    #region Library
    using System;
    using System.Data;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using Forms;
    using Contexts;
    using Utiles;
    #endregion

    public partial class S02 : UserControl
    {
        #region Declaration
        /// <summary>
        /// Main form, used for preferences (language, tax year, shortcuts), the sheet list, the
        /// host panel and the table-changed notification.
        /// </summary>
        readonly MainForm f;
        private readonly Comparatif comparatif;
        public Contexte menu;
        public Contexte label;
        public Copie copie;
        public S02_Fct fct;
        /// <summary>
        /// Computes the derived columns and keeps the per-tax-year results read by Get_Vente.
        /// </summary>
        private readonly S02_Calc calc;
        public S02_Langue langue;
        /// <summary>
        /// True while the grid holds a closing row. Row_Addition_Close sets it, Ctrl+D, the
        /// context-menu delete and user row deletion can clear it, and it is passed to every
        /// Row_Addition call.
        /// </summary>
        private bool hasCloseRow;
        /// <summary>
        /// Same order and spelling as the names Initialize_Page gives the twelve grid columns.
        /// </summary>
        public string[] colnames = new string[] { "number", "date", "type", "share", "cost", "total", "average", "factor", "proceed", "acb", "expense", "gain" };
        /// <summary>
        /// Baseline snapshot of the grid taken at load or save. Table_Changed compares cur_list
        /// against it.
        /// </summary>
        public List<string[]> old_list = new List<string[]>();
        public List<string[]> cur_list = new List<string[]>();
        /// <summary>
        /// Result of comparing the two snapshots, forced to true when the label text differs from
        /// share.
        /// </summary>
        public bool data_change;
        /// <summary>
        /// Label text at the time of the last baseline, so a rename alone can mark the sheet as
        /// changed.
        /// </summary>
        public string share = string.Empty;
        /// <summary>
        /// Text of the cell when editing began. Cell_End compares it with newvalue to decide
        /// whether anything changed.
        /// </summary>
        string oldvalue = string.Empty;
        string newvalue = string.Empty;
        #endregion

        #region New

        public S02(MainForm mainform, string name)
        {
            // InitializeComponent assigns Name again after this line, so the value left on the
            // control is the one set there.
            this.Name = "S02";
            InitializeComponent();
            // Labels longer than 70 characters are cut. For example, a 90-character name keeps
            // only its first 70.
            if (name.Length > 70)
            {
                name = name.Substring(0, 70);
            }
            lblShare.Text = name;
            f = mainform;
            comparatif = new Comparatif();
            menu = new Contexte(2);
            label = new Contexte(3);
            copie = new Copie();
            fct = new S02_Fct(f, this);
            calc = new S02_Calc(f);
            langue = new S02_Langue();
            // Renames the columns before any row is built, because Row_Construction, Refresh_Type
            // and the other helpers reach cells by name.
            Initialize_Page();
            // A new sheet always starts with exactly one opening row.
            data.Rows.Add(new DataGridViewRow());
            fct.Row_Construction(data, data.Rows.Count - 1, 2, Const.TYPE.OPEN);
            // The baseline is taken before Language, so the type translation below is applied to
            // both snapshots.
            Generate_Lists();
            Language();
            Evenements();
        }
        /// <summary>
        /// Applies the current program language to the controls and the type combo. Events are
        /// detached meanwhile so the relabelled cells don't count as user edits.
        /// </summary>
        public void Language()
        {
            Disable_Enable_Events(false);
            fct.Refresh_Combo(data);
            // Only "F" and "E" are handled. Any other value leaves the texts and both lists
            // untouched.
            switch (f.pref.program_langue)
            {
                case "F":
                    langue.French(this, f.pref.shortcuts);
                    // Both snapshots get the same translation, so switching language alone changes
                    // neither one relative to the other.
                    langue.Type_F(old_list);
                    langue.Type_F(cur_list);
                    break;
                case "E":
                    langue.English(this, f.pref.shortcuts);
                    langue.Type_E(old_list);
                    langue.Type_E(cur_list);
                    break;
            }
            fct.Resizing();
            // The pair is detached and reattached even when the caller has already done so, so a
            // handler is never attached twice.
            Disable_Enable_Events(true);
        }

        /// <summary>
        /// Rebuilds the grid from rows of strings where index 2 holds the type and index 1 holds a
        /// date string. Event handlers stay attached and the baseline is not reset here.
        /// </summary>
        public void Populate_From_Excel(List<string[]> liste)
        {
            data.Rows.Clear();
            hasCloseRow = false;
            for (int a = 0; a < liste.Count; a++)
            {
                string[] t = liste[a];
                // An unrecognised type still gets a row through the default branch, unlike the
                // DataTable loaders, which skip it.
                Const.TYPE type = Getting.ConversionType(t[2]);
                switch (type)
                {
                    case Const.TYPE.OPEN:
                        data.Rows.Add(new DataGridViewRow());
                        fct.Row_Construction(data, data.Rows.Count - 1, 2, type);
                        break;
                    case Const.TYPE.CLOSING:
                        data.Rows.Add(new DataGridViewRow());
                        fct.Row_Construction(data, data.Rows.Count - 1, 2, type);
                        hasCloseRow = true;
                        break;
                    case Const.TYPE.BUY:
                        // Row_Addition receives the current flag, so rows that come after a
                        // closing row in the list are placed with that row in mind.
                        fct.Row_Addition(data, hasCloseRow, false);
                        fct.Refresh_Type(data.Rows[data.Rows.Count - 1].Cells["type"], type);
                        fct.Row_Formatting(data, data.Rows.Count - 1, 2);
                        break;
                    case Const.TYPE.SELL:
                        fct.Row_Addition(data, hasCloseRow, false);
                        fct.Refresh_Type(data.Rows[data.Rows.Count - 1].Cells["type"], type);
                        fct.Row_Formatting(data, data.Rows.Count - 1, 2);
                        break;
                    case Const.TYPE.SPLIT:
                        fct.Row_Addition(data, hasCloseRow, false);
                        fct.Refresh_Type(data.Rows[data.Rows.Count - 1].Cells["type"], type);
                        fct.Row_Formatting(data, data.Rows.Count - 1, 2);
                        break;
                    case Const.TYPE.REVERSE:
                        fct.Row_Addition(data, hasCloseRow, false);
                        fct.Refresh_Type(data.Rows[data.Rows.Count - 1].Cells["type"], type);
                        fct.Row_Formatting(data, data.Rows.Count - 1, 2);
                        break;
                    default:
                        fct.Row_Addition(data, hasCloseRow, false);
                        fct.Refresh_Type(data.Rows[data.Rows.Count - 1].Cells["type"], type);
                        fct.Row_Formatting(data, data.Rows.Count - 1, 2);
                        break;
                }

                // A closing row gets no values copied. Every other row copies each array element
                // into the cell at the same index, skipping the type column that Refresh_Type
                // already set.
                if (type != Const.TYPE.CLOSING)
                {
                    // Assumes no array has more elements than the grid has columns (twelve).
                    for (int b = 0; b < t.Length; b++)
                    {
                        if (b != 2)
                        {
                            // The date column is converted before storing. Other values go in as
                            // raw strings and rely on the column formats.
                            if (b == 1)
                            {
                                data.Rows[data.Rows.Count - 1].Cells[b].Value = Getting.Convert_Day_Month_Year_FromString(t[b]);
                            }
                            else
                            {
                                data.Rows[data.Rows.Count - 1].Cells[b].Value = t[b];
                            }
                        }
                    }
                }
            }
            // Recalculation runs once, after every row is in place.
            calc.Calcul(data);
        }

        /// <summary>
        /// Loads a saved sheet, with one DataTable row per grid row and columns named as in
        /// colnames. Handlers are off for the whole rebuild.
        /// </summary>
        public void Populate_From_File(DataTable table)
        {
            Disable_Enable_Events(false);
            // The table is normalised before the loop reads it, so the opening row is the first
            // one built and row order follows the dates.
            fct.EnsureOpenFirstAndOrderByDate(table);
            data.Rows.Clear();
            hasCloseRow = false;
            // Opening and closing rows are imported too, because isOk stays true for them.
            for (int w = 0; w < table.Rows.Count; w++)
            {
                Const.TYPE type = Getting.ConversionType(table.Rows[w]["type"].ToString());
                bool isOk = true;
                switch (type)
                {
                    case Const.TYPE.OPEN:
                        data.Rows.Add(new DataGridViewRow());
                        fct.Row_Construction(data, data.Rows.Count - 1, 2, type);
                        break;
                    case Const.TYPE.CLOSING:
                        data.Rows.Add(new DataGridViewRow());
                        fct.Row_Construction(data, data.Rows.Count - 1, 2, type);
                        hasCloseRow = true;
                        break;
                    case Const.TYPE.BUY:
                        fct.Row_Addition(data, hasCloseRow, false);
                        fct.Refresh_Type(data.Rows[data.Rows.Count - 1].Cells["type"], type);
                        fct.Row_Formatting(data, data.Rows.Count - 1, 2);
                        break;
                    case Const.TYPE.SELL:
                        fct.Row_Addition(data, hasCloseRow, false);
                        fct.Refresh_Type(data.Rows[data.Rows.Count - 1].Cells["type"], type);
                        fct.Row_Formatting(data, data.Rows.Count - 1, 2);
                        break;
                    case Const.TYPE.SPLIT:
                        fct.Row_Addition(data, hasCloseRow, false);
                        fct.Refresh_Type(data.Rows[data.Rows.Count - 1].Cells["type"], type);
                        fct.Row_Formatting(data, data.Rows.Count - 1, 2);
                        break;
                    case Const.TYPE.REVERSE:
                        fct.Row_Addition(data, hasCloseRow, false);
                        fct.Refresh_Type(data.Rows[data.Rows.Count - 1].Cells["type"], type);
                        fct.Row_Formatting(data, data.Rows.Count - 1, 2);
                        break;
                    // Rows with an unknown type produce no grid row and no import.
                    default:
                        isOk = false;
                        break;
                }

                if (isOk)
                {
                    fct.ImportInfoFromDataTable(data, table, w);
                }
            }
            calc.Calcul(data);
            // Resets the baseline so a freshly loaded sheet starts unchanged.
            Generate_Lists();
            fct.Column_Factor_Show_Hide(data);
            // Language reattaches the cell handlers at its end, so it comes after all grid
            // changes.
            Language();
            Disable_Enable_Events(true);
        }

        /// <summary>
        /// Builds a sheet for the current tax year from a table that may span many years. Rows
        /// before the year are folded into one synthetic opening row, and the later rows are
        /// imported as-is.
        /// </summary>
        public void Populate_From_Report(DataTable table)
        {
            Disable_Enable_Events(false);
            data.Rows.Clear();
            hasCloseRow = false;
            // Index of the last leading row inside the window. It stays -1 when the first row is
            // already outside, and then the grid is left empty.
            int rapvalid = -1;
            double tot_action = 0;
            double tot_cost = 0;
            Calc_Report(table, ref rapvalid, ref tot_action, ref tot_cost);

            // Example with tax year 2023: OPEN 100 shares totalling 1000 in 2020 and BUY 50 at 12
            // in 2021 give rapvalid 1, 150 shares and a cost of 1600. Row 1 becomes the opening
            // row with share 150.0000, cost 10.67 and total 1,600.00, and rows from index 2 on are
            // imported.
            if (rapvalid > -1)
            {
                for (int w = rapvalid; w < table.Rows.Count; w++)
                {
                    DataRow row = table.Rows[w];
                    bool isOk = true;
                    // The row at rapvalid is already counted in the totals, so it is replaced by
                    // the opening row and not imported.
                    if (w == rapvalid)
                    {
                        isOk = false;
                        data.Rows.Add(new DataGridViewRow());
                        fct.Row_Construction(data, data.Rows.Count - 1, 2, Const.TYPE.OPEN);
                        // Opening date is 1 January of the tax year, in dd-MM-yyyy form.
                        data.Rows[0].Cells["date"].Value = "01-01-" + f.pref.taxyear.ToString();
                        data.Rows[0].Cells["share"].Value = tot_action.ToString("N4");
                        // A zero share total would divide by zero, so the per-share cost is then
                        // left empty.
                        if (tot_action != 0)
                            data.Rows[0].Cells["cost"].Value = (tot_cost / tot_action).ToString("N2");
                        data.Rows[0].Cells["total"].Value = tot_cost.ToString("N2");
                    }
                    else
                    {
                        // After the opening row only buy, sell, split and reverse rows are kept.
                        // Opening, closing and unknown types fall to default and are dropped.
                        Const.TYPE type = Getting.ConversionType(row["type"].ToString());
                        switch (type)
                        {
                            case Const.TYPE.BUY:
                                fct.Row_Addition(data, hasCloseRow, false);
                                fct.Refresh_Type(data.Rows[data.Rows.Count - 1].Cells["type"], type);
                                fct.Row_Formatting(data, data.Rows.Count - 1, 2);
                                break;
                            case Const.TYPE.SELL:
                                fct.Row_Addition(data, hasCloseRow, false);
                                fct.Refresh_Type(data.Rows[data.Rows.Count - 1].Cells["type"], type);
                                fct.Row_Formatting(data, data.Rows.Count - 1, 2);
                                break;
                            case Const.TYPE.SPLIT:
                                fct.Row_Addition(data, hasCloseRow, false);
                                fct.Refresh_Type(data.Rows[data.Rows.Count - 1].Cells["type"], type);
                                fct.Row_Formatting(data, data.Rows.Count - 1, 2);
                                break;
                            case Const.TYPE.REVERSE:
                                fct.Row_Addition(data, hasCloseRow, false);
                                fct.Refresh_Type(data.Rows[data.Rows.Count - 1].Cells["type"], type);
                                fct.Row_Formatting(data, data.Rows.Count - 1, 2);
                                break;
                            default:
                                isOk = false;
                                break;
                        }
                    }


                    if (isOk)
                    {
                        fct.ImportInfoFromDataTable(data, table, w);
                    }
                }
            }
            calc.Calcul(data);
            Generate_Lists();
            fct.Column_Factor_Show_Hide(data);
            Language();
            Disable_Enable_Events(true);
        }

        /// <summary>
        /// Selects the date cell of the current row and gives the grid focus. Any exception here is
        /// swallowed.
        /// </summary>
        public void SetFocus()
        {
            try
            {
                data.ClearSelection();
                // An empty grid or a grid with no current row has nothing to select.
                if (data.CurrentRow == null || data.Rows.Count == 0)
                {
                    return;
                }
                data.Rows[data.CurrentRow.Index].Cells["date"].Selected = true;
                // Editing starts only when the grid's current cell has no value.
                if (data.CurrentCell.Value == null)
                {
                    data.BeginEdit(true);
                }
                data.Focus();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Makes the present grid and label the new baseline, then runs the normal change path so
        /// data_change and the main form are refreshed against it.
        /// </summary>
        public void Table_Saved()
        {
            old_list = comparatif.Create_list(data);
            cur_list = comparatif.Create_list(data);
            share = lblShare.Text;
            Table_Changed();
        }
        #endregion

        #region Functions
        /// <summary>
        /// Attaches or detaches the CellBeginEdit and CellEndEdit handlers. Loaders and Language
        /// switch them off so programmatic cell writes don't run Cell_End.
        /// </summary>
        void Disable_Enable_Events(bool isActive)
        {
            // Removing first makes attaching idempotent: C# ignores removal of a handler that
            // isn't attached, and the designer has already attached both once.
            if (isActive)
            {
                data.CellBeginEdit -= Cell_Begin;
                data.CellEndEdit -= Cell_End;
                data.CellBeginEdit += Cell_Begin;
                data.CellEndEdit += Cell_End;
            }
            else
            {
                data.CellBeginEdit -= Cell_Begin;
                data.CellEndEdit -= Cell_End;
            }
        }

        /// <summary>
        /// Wires the handlers the designer doesn't: row-header context menu, key filters for
        /// editing controls, menu items, grid keys and the label's right-click.
        /// </summary>
        void Evenements()
        {
            // DATA
            // Context menu of a row header (Mono raises no RowHeaderMouseClick, so the grid's click is used)
            data.MouseClick += (s, e) => { DataGridView.HitTestInfo hit = data.HitTest(e.X, e.Y); if (hit.Type == DataGridViewHitTestType.RowHeader) { Context_Open(s, new DataGridViewCellMouseEventArgs(-1, hit.RowIndex, e.X, e.Y, e)); } };
            data.EditingControlShowing += Cell_Keypress;

            // Menu items are matched by position in Context_Click and Label_Click, so their order
            // in the Contexte menus matters.
            foreach (MenuItem mi in menu.MenuItems)
                mi.Click += Context_Click;

            foreach (MenuItem mi in label.MenuItems)
                mi.Click += Label_Click;

            data.KeyDown += Key_Down;
            lblShare.MouseClick += Label_Open;
        }

        /// <summary>
        /// Takes two identical snapshots of the grid as the new baseline without notifying the main
        /// form.
        /// </summary>
        void Generate_Lists()
        {
            old_list = comparatif.Create_list(data);
            cur_list = comparatif.Create_list(data);
            data_change = comparatif.Compare(old_list, cur_list);
            share = lblShare.Text;
        }

        /// <summary>
        /// Styles the columns, sets their number formats, names them and docks the control, hidden,
        /// in the main form's second panel.
        /// </summary>
        void Initialize_Page()
        {
            // Sorting is turned off on every column, including the combo column that the designer
            // made sortable, so clicking a header never reorders rows.
            for (int j = 0; j < data.Columns.Count; j++)
            {
                data.Columns[j].SortMode = DataGridViewColumnSortMode.NotSortable;
                data.Columns[j].HeaderCell.Style.Alignment = DataGridViewContentAlignment.TopCenter;
                data.Columns[j].DefaultCellStyle.Font = new Font("Segoe UI", 8, FontStyle.Bold);
                data.Columns[j].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                data.Columns[j].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }
            // These formats replace the designer's, for example the cost column becomes N2 instead
            // of N4. Cell_Keypress picks its key filter from these strings, and paste validation
            // checks against them.
            data.Columns[0].DefaultCellStyle.Format = "N0";
            data.Columns[1].DefaultCellStyle.Format = "dd/MM/yyyy";
            data.Columns[3].DefaultCellStyle.Format = "N4";
            data.Columns[4].DefaultCellStyle.Format = "N2";
            data.Columns[5].DefaultCellStyle.Format = "N2";
            data.Columns[6].DefaultCellStyle.Format = "N2";
            data.Columns[7].DefaultCellStyle.Format = "N4";
            data.Columns[8].DefaultCellStyle.Format = "N2";
            data.Columns[9].DefaultCellStyle.Format = "N2";
            data.Columns[10].DefaultCellStyle.Format = "N2";
            data.Columns[11].DefaultCellStyle.Format = "N2";

            // RENAME COLUMNS
            data.Columns[0].Name = "number";
            // Every other method addresses cells by these names. Changing one means changing
            // colnames and all lookups.
            data.Columns[1].Name = "date";
            data.Columns[2].Name = "type";
            data.Columns[3].Name = "share";
            data.Columns[4].Name = "cost";
            data.Columns[5].Name = "total";
            data.Columns[6].Name = "average";
            data.Columns[7].Name = "factor";
            data.Columns[8].Name = "proceed";
            data.Columns[9].Name = "acb";
            data.Columns[10].Name = "expense";
            data.Columns[11].Name = "gain";

            // The factor column starts hidden. Column_Factor_Show_Hide decides its visibility
            // after loads and changes.
            data.Columns["factor"].Visible = false;

            f.Split.Panel2.Controls.Add(this);
            Location = new Point(0, 10);
            Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
            Font = new Font("Segoe UI", 9, FontStyle.Bold);
            // Sized 10 pixels smaller than the panel in each direction, and it then follows the
            // panel through its anchors.
            Size = new Size(f.Split.Panel2.Size.Width - 10, f.Split.Panel2.Size.Height - 10);
            TabIndex = 200;
            Visible = false;
        }

        /// <summary>
        /// Common path after any change: refresh factor visibility, recalculate, snapshot, compare
        /// with the baseline, and notify the main form unless it is in the middle of populating.
        /// </summary>
        void Table_Changed()
        {
            // Runs before Calcul, so the calculation and the snapshot see the current column
            // layout.
            fct.Column_Factor_Show_Hide(data);
            calc.Calcul(data);
            cur_list = comparatif.Create_list(data);
            data_change = comparatif.Compare(old_list, cur_list);
            // A renamed label counts as a change even when every cell matches the baseline.
            if (share != lblShare.Text)
            {
                data_change = true;
            }
            // Suppressed while the main form is loading, so a bulk load doesn't raise one
            // notification per sheet.
            if (!f.fct.isPopulate)
            {
                f.fct.Tables_Changed();
            }
        }

        /// <summary>
        /// Scans rows from the top while each row's year is within the 20 years before the tax
        /// year, adding up shares and cost. It stops at the first row outside that range and
        /// reports the last row inside it through index.
        /// </summary>
        void Calc_Report(DataTable table, ref int index, ref double tot_action, ref double tot_cost)
        {
            index = -1;
            for (int j = 0; j < table.Rows.Count; j++)
            {
                DataRow row = table.Rows[j];
                int year = Getting.Get_Date(row["date"].ToString()).Year;
                // Strictly between taxyear-21 and taxyear. With tax year 2023 the years 2003 to
                // 2022 qualify, and any other year ends the scan through the else branch.
                if (year < f.pref.taxyear && year > f.pref.taxyear - 21)
                {
                    index = j;
                    // A buy adds shares times cost per share. For example, 50 at 12 adds 600 to
                    // the cost.
                    switch (Getting.ConversionType(row["type"].ToString()))
                    {
                        case Const.TYPE.OPEN:
                            tot_action = tot_action + Getting.DoubleFromString(row["share"].ToString());
                            tot_cost = tot_cost + Getting.DoubleFromString(row["total"].ToString());
                            break;
                        case Const.TYPE.BUY:
                            tot_action = tot_action + Getting.DoubleFromString(row["share"].ToString());
                            tot_cost = tot_cost + (Getting.DoubleFromString(row["share"].ToString()) * Getting.DoubleFromString(row["cost"].ToString()));
                            break;
                        // A sell removes its share count and its ACB value from the running
                        // totals, not its proceeds.
                        case Const.TYPE.SELL:
                            tot_action = tot_action - Getting.DoubleFromString(row["share"].ToString());
                            tot_cost = tot_cost - Getting.DoubleFromString(row["acb"].ToString());
                            break;
                        // A split multiplies only the share count and leaves the cost as it is. A
                        // zero factor is skipped rather than wiping the count. For example, 100
                        // shares with factor 2 become 200.
                        case Const.TYPE.SPLIT:
                            if (Getting.DoubleFromString(row["factor"].ToString()) != 0)
                                tot_action = tot_action * Getting.DoubleFromString(row["factor"].ToString());
                            break;
                        // A reverse divides the share count by the factor, for example 100 with
                        // factor 4 gives 25. The zero check avoids dividing by zero.
                        case Const.TYPE.REVERSE:
                            if (Getting.DoubleFromString(row["factor"].ToString()) != 0)
                                tot_action = tot_action / Getting.DoubleFromString(row["factor"].ToString());
                            break;
                    }
                }
                else { break; }
            }
        }
        /// <summary>
        /// Ensures the sheet ends with a closing row and recalculates. When a row is added,
        /// Table_Changed runs twice, once inside Row_Addition_Close and once here.
        /// </summary>
        public void Closing_Table()
        {
            if (!hasCloseRow)
            {
                Row_Addition_Close(null, null);
            }
            Table_Changed();
        }

        /// <summary>
        /// Returns the sales result for the current tax year from the last Calcul run, or null when
        /// there is none.
        /// </summary>
        public Ventes Get_Vente()
        {
            int index = calc.ventes.FindIndex(x => x.taxyear == f.pref.taxyear);
            if (index > -1) { return calc.ventes[index]; }
            return null;
        }
        #endregion

        #region Keyboards
        /// <summary>
        /// Grid shortcuts. The key is always passed on to the base handler as well, so handling
        /// here doesn't consume it.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool isOK = false;
            if (keyData == (Keys.Control | Keys.Space | Keys.ShiftKey | Keys.LButton))
            {
                // Same row addition as the "+ row" button.
                fct.Row_Addition(data, hasCloseRow, false);
                isOK = true;
            }
            else if (keyData == (Keys.Control | Keys.Space | Keys.Shift | Keys.ShiftKey | Keys.LButton))
            {
                // Passes true, the same variant the context menu's INSERT item uses.
                fct.Row_Addition(data, hasCloseRow, true);
                isOK = true;
            }
            else if (keyData == (Keys.Control | Keys.D))
            {
                // Ctrl+D removes the current row unless it is the opening row. Removing the
                // closing row clears the flag so another one can be added later.
                if (Getting.ConversionType(data.CurrentRow.Cells["type"]) != Const.TYPE.OPEN)
                {
                    if (Getting.ConversionType(data.CurrentRow.Cells["type"]) == Const.TYPE.CLOSING)
                        hasCloseRow = false;
                    data.Rows.RemoveAt(data.CurrentRow.Index);
                }
                else
                {
                    // The opening row is never removed. When it is the only row, its date, share
                    // and cost are emptied instead.
                    if (data.Rows.Count == 1)
                    {
                        data.Rows[data.CurrentRow.Index].Cells["date"].Value = null;
                        data.Rows[data.CurrentRow.Index].Cells["share"].Value = null;
                        data.Rows[data.CurrentRow.Index].Cells["cost"].Value = null;
                    }
                }
                calc.Calcul(data);
                isOK = true;
            }
            if (isOK)
            {
                Table_Changed();
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Records the cell's text before editing for comparison in Cell_End.
        /// </summary>
        void Cell_Begin(object sender, DataGridViewCellCancelEventArgs e)
        {
            oldvalue = Getting.StringFromCell(data.Rows[e.RowIndex].Cells[e.ColumnIndex]);
        }

        /// <summary>
        /// Normalises the edited value by column, keeps the opening row's date valid and row order
        /// by date, then runs Table_Changed only when the text actually changed.
        /// </summary>
        void Cell_End(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewCell cell = data.Rows[e.RowIndex].Cells[e.ColumnIndex];
            if (cell.Value != null)
            {
                // Dates are parsed with the tax year passed in. An empty result means the entry
                // could not be read.
                if (e.ColumnIndex == 1)
                {
                    string date = Getting.DD_MM_YYYY(cell.Value.ToString(), f.pref.taxyear);
                    // On the opening row an unreadable date falls back to the previous value, or
                    // to a date derived from the grid when there was none. A readable date is
                    // replaced by the helper's result, not used directly.
                    if (e.RowIndex == 0)
                    {
                        if (string.IsNullOrEmpty(date))
                        {
                            if (oldvalue != string.Empty)
                                cell.Value = oldvalue;
                            else
                                cell.Value = fct.GetOlderDateFromGrid(data);
                        }
                        else
                        {
                            cell.Value = fct.GetOpenDateOlder(data);
                        }
                    }
                    else
                    {
                        // Other rows keep the normalised date. A date earlier than the opening
                        // row's date is cleared, and a valid one triggers Sort_Date to put the row
                        // in date order.
                        cell.Value = date;
                        // The comparison uses CurrentCell, which is the edited cell while
                        // CellEndEdit runs.
                        DateTime open_date = Getting.Get_Date(data.Rows[0].Cells[1]);
                        bool OK;
                        if (Getting.Get_Date(data.CurrentCell) < open_date) { OK = false; } else { OK = true; }
                        if (OK)
                            fct.Sort_Date(data, 1, e.RowIndex, e.ColumnIndex, "dd-MM-yyyy", hasCloseRow);
                        else
                            data.CurrentCell.Value = string.Empty;
                    }
                }
                else if (e.ColumnIndex == 2)
                {
                    // Changing the type reformats the row for that type, for example which cells
                    // are editable.
                    fct.Row_Formatting(data, e.RowIndex, e.ColumnIndex);
                }
                else
                {
                    // Numeric columns store a double. Text that TryParse cannot read becomes 0,
                    // for example "abc" becomes 0.
                    double d;
                    double.TryParse(cell.Value.ToString(), out d);
                    cell.Value = d;
                }
                // Only updated when the cell has a value. For an emptied cell the comparison below
                // uses the value left from the previous edit.
                newvalue = Getting.StringFromCell(data.Rows[e.RowIndex].Cells[e.ColumnIndex]);
            }
            if (oldvalue != newvalue)
            {
                Table_Changed();
            }
        }

        /// <summary>
        /// Attached by the designer but currently does nothing.
        /// </summary>
        void Cell_Enter(object sender, DataGridViewCellEventArgs e)
        {

        }

        /// <summary>
        /// Attaches a key filter to the text editing control according to the column's format
        /// string. The combo column is skipped because its editing control is not a text box and
        /// the cast would fail.
        /// </summary>
        void Cell_Keypress(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (data.CurrentCell.ColumnIndex != 2)
            {
                // définit le type de clé acceptée suivant la colonne
                DataGridViewTextBoxEditingControl tb = (DataGridViewTextBoxEditingControl)e.Control;
                // The editing control is reused between cells, so both filters are removed first.
                // Otherwise moving from a date cell to a number cell would leave both attached.
                tb.KeyPress -= new KeyPressEventHandler(Key_Evenement.IsDate_Keypress);
                tb.KeyPress -= new KeyPressEventHandler(Key_Evenement.IsNumber_Keypress);
                // The N4 and N2 columns accept numbers. The lowercase branch below attaches the
                // same filter.
                if (e.CellStyle.Format == "N4" || e.CellStyle.Format == "N2")
                {
                    tb.KeyPress += new KeyPressEventHandler(Key_Evenement.IsNumber_Keypress);
                }
                else if (e.CellStyle.Format == "n4" || e.CellStyle.Format == "n2")
                {
                    tb.KeyPress += new KeyPressEventHandler(Key_Evenement.IsNumber_Keypress);
                }
                else if (e.CellStyle.Format == "dd/MM/yyyy")
                {
                    // Only the date column uses this format. Columns with no format get no filter.
                    tb.KeyPress += new KeyPressEventHandler(Key_Evenement.IsDate_Keypress);
                }
            }
        }

        /// <summary>
        /// Copy, paste and delete on grid cells, ignored while the type column is current.
        /// </summary>
        void Key_Down(object sender, KeyEventArgs e)
        {
            if (data.CurrentCell.ColumnIndex != 2)
            {
                if (e.Control && e.KeyCode == Keys.C)
                {
                    copie.SetCopy(data);
                }
                else if (e.Control && e.KeyCode == Keys.V)
                {
                    // When paste reports a change, a value that fails the column's format check is
                    // cleared along with its error text before the change is recorded.
                    if (copie.SetPaste(data))
                    {
                        if (Getting.IsBadFormat(data.CurrentCell, data.Columns[data.CurrentCell.ColumnIndex].DefaultCellStyle.Format, f.pref.taxyear, f.pref.program_langue))
                        {
                            data.CurrentCell.ErrorText = string.Empty;
                            data.CurrentCell.Value = string.Empty;
                        }
                        Table_Changed();
                    }
                }
                else if (e.KeyCode == Keys.Delete)
                {
                    // Delete clears the selected cells through Copie and removes any error text
                    // from the current cell.
                    copie.SetDelete(data);
                    data.CurrentCell.ErrorText = string.Empty;
                    // Clearing a date re-sorts that row, but on the opening row the date is
                    // refilled from the grid so that row never stays without a date.
                    if (data.CurrentCell.ColumnIndex == 1)
                    {
                        if (data.CurrentRow.Index != 0)
                            fct.Sort_Date(data, 1, data.CurrentRow.Index, data.CurrentCell.ColumnIndex, "dd-MM-yyyy", hasCloseRow);
                        else
                            data.CurrentCell.Value = fct.GetOlderDateFromGrid(data);
                    }
                    Table_Changed();
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// "+ row" button handler.
        /// </summary>
        void Row_Addition(object sender, EventArgs e)
        {
            fct.Row_Addition(data, hasCloseRow, false);
            Table_Changed();
        }

        /// <summary>
        /// Appends a closing row at the end. The flag guard keeps it to at most one.
        /// </summary>
        void Row_Addition_Close(object sender, EventArgs e)
        {
            if (!hasCloseRow)
            {
                // The row count before adding equals the index of the new row. For example, 4 rows
                // means the new row is at index 4.
                int last = data.Rows.Count;
                data.Rows.Add(new DataGridViewRow());
                fct.Row_Construction(data, last, 2, Const.TYPE.CLOSING);
                hasCloseRow = true;
            }
            Table_Changed();
        }

        /// <summary>
        /// Runs before the grid removes the row. The opening row cannot be deleted, and deleting
        /// the last row while a closing row exists clears the flag, because a closing row is always
        /// appended last.
        /// </summary>
        void Row_Deleted_By_User(object sender, DataGridViewRowCancelEventArgs e)
        {
            // check if it is the first row
            if (e.Row.Index == 0) { e.Cancel = true; }
            else
            {
                // check if it is the last row
                if (hasCloseRow)
                {
                    if (e.Row.Index == data.Rows.Count - 1)
                    {
                        hasCloseRow = false;
                    }
                }
            }
            Table_Changed();
        }

        /// <summary>
        /// Right-clicking the label opens the sheet menu at the click point.
        /// </summary>
        void Label_Open(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                label.Show(lblShare, new Point(e.X, e.Y));
            }
        }

        /// <summary>
        /// Sheet menu: index 0 adds a sheet, 1 renames this one and 2 deletes it, all through the
        /// main form.
        /// </summary>
        void Label_Click(object sender, EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            switch (mi.Index)
            {
                case 0:
                    f.Sheet_2_Addition();
                    break;
                case 1:
                    f.Sheet_2_Rename(this);
                    break;
                case 2:
                    f.Sheet_2_Delete(this);
                    break;
            }
            // Only adding and renaming go through the change path here. Deletion leaves any
            // follow-up to the main form.
            if (mi.Index == 0 || mi.Index == 1) // ADD - RENAME
            {
                Table_Changed();
            }
        }

        /// <summary>
        /// Reached through the grid MouseClick hit test with column -1 and the clicked row index.
        /// Only a right button opens the menu.
        /// </summary>
        void Context_Open(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Row-header selection mode lets the chosen row be targeted by the menu actions.
                data.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
                menu.Show(data, new Point(e.X, e.Y));
            }
        }

        void Context_Click(object sender, EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            switch (mi.Index)
            {
                case 0: // INSERT
                    fct.Row_Addition(data, hasCloseRow, true);
                    break;
                case 1: // DELETE
                    // The flag is passed by reference so Row_Removed can clear it when the closing
                    // row is removed.
                    fct.Row_Removed(data, ref hasCloseRow);
                    break;
            }
            Table_Changed();
        }

        /// <summary>
        /// Shows the next sheet of this kind and wraps from the last to the first. With 3 sheets
        /// and this one at index 2, 2+1=3 wraps to 0. It does nothing when there is only one sheet.
        /// </summary>
        void Next_Click(object sender, EventArgs e)
        {
            if (f.table_2.Count > 1)
            {
                // Finds this sheet by label text. With duplicate labels FindIndex takes the first
                // match.
                f.sheetindex = f.table_2.FindIndex(x => x.lblShare.Text == lblShare.Text) + 1;
                if (f.sheetindex > f.table_2.Count - 1) { f.sheetindex = 0; }
                f.fct.Table_Show(2);
            }
        }

        /// <summary>
        /// Shows the previous sheet and wraps from the first to the last. With 3 sheets, index
        /// 0-1=-1 becomes 2.
        /// </summary>
        void Previous_Click(object sender, EventArgs e)
        {
            if (f.table_2.Count > 1)
            {
                f.sheetindex = f.table_2.FindIndex(x => x.lblShare.Text == lblShare.Text) - 1;
                if (f.sheetindex < 0) { f.sheetindex = f.table_2.Count - 1; }
                f.fct.Table_Show(2);
            }
        }
        #endregion
    }
}

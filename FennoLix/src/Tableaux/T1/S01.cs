/*
 * Hosts one table as a 15-column grid: editable input rows above a read-only total row. The
 * constructor builds the helpers, sets up the columns, resets the grid to one empty row plus the
 * total, applies the language and then wires the events. Cell edits, shortcut keys, buttons,
 * paste, delete and the row-header menu all end in Table_Changed. Table_Changed recalculates,
 * rebuilds cur_list and compares it with the old_list snapshot to set data_change. Loading,
 * resetting and saving make the current grid the new snapshot through Generate_Lists, and Cell_End
 * is detached while rows are rebuilt in bulk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FennoLix.Contexts;
using FennoLix.Forms;
using FennoLix.Utiles;

namespace FennoLix.Tableaux.T1
{
    /// <summary>
    /// Table 1: dispositions of shares and funds, one editable row per sale and a read-only total
    /// row at the bottom (headers in S01_Langue, sums in S01_Calc, rows in S01_Fct).
    /// </summary>
    public class S01 : UserControl
    {
        /// <summary>
        /// Builds row snapshots of the grid and compares two of them; data_change depends on it.
        /// </summary>
        private readonly Comparatif comparatif;

        private readonly MainForm f1;

        private readonly S01_Calc calc;

        private readonly S01_Langue langue;

        public Contexte cont;

        public Copie copie;  // Clipboard manager

        public S01_Fct fct;

        /// <summary>
        /// Row index updated by cell enter, edit end, key, button and menu events. It is set before
        /// fct.Add_Row and fct.Rem_Row run, and Set_Focus reads it.
        /// </summary>
        public int current_row;

        public bool data_change;

        /// <summary>
        /// Assigned to the grid columns by position in Initialize_Page and used to match DataTable
        /// columns in Populate_From_File. The position also decides each column's format, so
        /// reordering changes formatting.
        /// </summary>
        public string[] colnames = { "number", "date", "description", "shares", "proc_us", "proc_rate", "proc_ca", "sell_us", "sell_rate", "sell_ca", "exp_us", "exp_rate", "exp_ca", "gain_us", "gain_ca" };

        /// <summary>
        /// Snapshot taken at the last load, reset or save. cur_list is rebuilt from the grid after
        /// each change and compared against it.
        /// </summary>
        public List<string[]> old_list = new List<string[]>();

        public List<string[]> cur_list = new List<string[]>();

        /// <summary>
        /// The order matters: InitializeComponent creates data before the helpers use it, and f1
        /// must be set before Initialize_Page reads f1.Split. Reset fills the lists before Language
        /// translates them.
        /// </summary>
        public S01(MainForm mainform)
        {
            Name = "S01";
            InitializeComponent();
            f1 = mainform;

            cont = new Contexte(2);
            copie = new Copie();
            comparatif = new Comparatif();
            fct = new S01_Fct(f1, this);
            langue = new S01_Langue();
            calc = new S01_Calc();

            Initialize_Page();
            Reset();
            Language();
            Evenements();
        }

        #region //------------------------  Languages management   ------------------------->
        /// <summary>
        /// French is used only when program_langue is "F"; any other value gives English. Both
        /// snapshot lists go through the same summary method.
        /// </summary>
        public void Language()
        {
            Disable_Enable_Events(false);
            if (f1.pref.program_langue == "F")
            {
                langue.French(this, f1.pref.shortcuts);
                langue.Sommaire(old_list);
                langue.Sommaire(cur_list);
            }
            else
            {
                langue.English(this, f1.pref.shortcuts);
                langue.Summary(old_list);
                langue.Summary(cur_list);
            }
            fct.Resizing();
            Disable_Enable_Events(true);
        } // End of Language

        /// <summary>
        /// Unlike a file load, this does not call Generate_Lists. Table_Changed therefore compares
        /// the new rows with the previous snapshot and can mark the table as changed.
        /// </summary>
        public void Populate_From_Excel(List<string[]> liste)
        {
            Disable_Enable_Events(false);
            fct.Populate(liste);  // Rows, total, sums and translations
            Disable_Enable_Events(true);
            Table_Changed();
        } // End of Populate_From_Excel

        /// <summary>
        /// A saved table of 4 rows gives 3 Add_Row calls plus the total row, and then cells are
        /// copied by column name. It ends with Generate_Lists, so the loaded data becomes the
        /// baseline and the main form is not notified.
        /// </summary>
        public void Populate_From_File(System.Data.DataTable table)
        {
            Disable_Enable_Events(false);
            data.Rows.Clear();
            fct.Reset_IsTotal();
            // Reset before any row is added, so Add_Row starts from the first index.
            current_row = 0;
            // The last saved row is the total, so Rows.Count - 1 input rows are made before it.
            for (int c = 0; c < (table.Rows.Count - 1); c++) { fct.Add_Row(); }
            fct.Add_Total();
            for (int r = 0; r < table.Rows.Count; r++)
            {
                System.Data.DataRow rw = table.Rows[r];
                foreach (string name in colnames)
                {
                    // Files saved with other columns keep the cells Add_Row made.
                    if (table.Columns.Contains(name) && rw[name] != DBNull.Value) { data.Rows[r].Cells[name].Value = rw[name]; }
                }
            }
            fct.Set_Linenumbers();
            calc.S01(f1, data);
            Generate_Lists();
            Language();
            Disable_Enable_Events(true);
        } // End of Populate_From_File
        #endregion // End of Languages management

        public void Reset_Table()
        {
            Disable_Enable_Events(false);
            Reset();
            Language();
            Disable_Enable_Events(true);
        } // End of Reset_Table

        /// <summary>
        /// Selects the date cell (column 1) of current_row. With 3 rows and current_row 3, the
        /// clamp gives 2.
        /// </summary>
        public void Set_Focus()
        {
            data.ClearSelection();
            // Only the total row (or nothing) is left: nothing to select.
            if (data.Rows.Count < 2) { return; }
            // Under Mono a removed row's successor is entered before the removal, leaving current_row one past the end.
            current_row = Math.Min(current_row, data.Rows.Count - 1);
            data.Rows[current_row].Cells[1].Selected = true;
            data.Focus();
        } // End of Set_Focus

        public void Table_Saved() // Update the lists after a saving
        {
            Generate_Lists();
            Table_Changed();
        } // End of Table_Saved

        #region //-------------------  Events management   --------------------------->
        /// <summary>
        /// Removing first means repeated calls with true never attach Cell_End twice.
        /// </summary>
        private void Disable_Enable_Events(bool isActive)
        {
            data.CellEndEdit -= Cell_End;
            if (isActive) { data.CellEndEdit += Cell_End; }
        } // Disable_Enable_Events

        private void Evenements()  // Prepare the events for the table
        {
            // Context menu of a row header (Mono raises no RowHeaderMouseClick, so the grid's click is used)
            data.MouseClick += (s, e) => { DataGridView.HitTestInfo hit = data.HitTest(e.X, e.Y); if (hit.Type == DataGridViewHitTestType.RowHeader) { Context_Open(s, new DataGridViewCellMouseEventArgs(-1, hit.RowIndex, e.X, e.Y, e)); } };
            data.EditingControlShowing += Cell_Keypress;  // Intercept key pressed for a cell
            data.CellEnter += Cell_Enter;
            data.KeyDown += Key_down;  // Copy, paste and delete

            // Context_Click tells the items apart by their menu index.
            foreach (MenuItem item in cont.MenuItems) { item.Click += Context_Click; }

            btnAdd.Click += Button_Add;
            btnDelete.Click += Button_Delete;
            btnRecalc.Click += Button_Calcul;
        } // End of Evenements

        /// <summary>
        /// Both lists are built from the same grid, so the grid as it stands becomes the comparison
        /// baseline.
        /// </summary>
        private void Generate_Lists()
        {
            old_list = comparatif.Create_list(data);
            cur_list = comparatif.Create_list(data);
            data_change = comparatif.Compare(old_list, cur_list);
        }  // End of Generate_Lists
        #endregion // End of Event management

        private void Initialize_Page()
        {
            // InitializeComponent adds exactly 15 columns, matching the 15 entries of colnames.
            for (int c = 0; c < data.ColumnCount; c++)
            {
                data.Columns[c].Name = colnames[c];
                data.Columns[c].SortMode = DataGridViewColumnSortMode.NotSortable;
                data.Columns[c].HeaderCell.Style.Alignment = DataGridViewContentAlignment.BottomCenter;
                data.Columns[c].HeaderCell.Style.Font = new Font("Segoe UI", 8F, FontStyle.Bold);
                // Only the number column keeps a fixed width; the others share the remaining
                // space, and the description column gets a double share.
                data.Columns[c].AutoSizeMode = c == 0 ? DataGridViewAutoSizeColumnMode.None : DataGridViewAutoSizeColumnMode.Fill;
                data.Columns[c].DefaultCellStyle.Alignment = DataGridViewContentAlignment.BottomCenter;
                if (c == 0) { data.Columns[c].DefaultCellStyle.Format = "N0"; }
                else if (c == 1) { data.Columns[c].DefaultCellStyle.Format = "dd/MM"; }
                else if (c == 2) { data.Columns[c].FillWeight = 200; }
                // Share counts and exchange rates take four decimals, amounts two.
                else if (c == 3 || c == 5 || c == 8 || c == 11) { data.Columns[c].DefaultCellStyle.Format = "N4"; }
                else { data.Columns[c].DefaultCellStyle.Format = "N2"; }
                data.Columns[c].DefaultCellStyle.Font = new Font("Segoe UI", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
            }
            data.MultiSelect = false;
            data.ClearSelection();

            // Set the visual part
            f1.Split.Panel2.Controls.Add(this);
            Location = new Point(0, 10);
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            // Fills the host panel less 10 pixels each way and starts 10 pixels down. It starts
            // hidden.
            Size = new Size(f1.Split.Panel2.Size.Width - 10, f1.Split.Panel2.Size.Height - 10);
            TabIndex = 100;
            Visible = false;
        } // End of Initialize page

        /// <summary>
        /// One empty row above the total row.
        /// </summary>
        private void Reset()
        {
            data.Rows.Clear();
            fct.Reset_IsTotal();
            fct.Add_Total();
            current_row = 0;
            fct.Add_Row();
            // The empty table becomes the baseline, so a fresh reset is not counted as a change.
            Generate_Lists();
        } // End of Reset

        /// <summary>
        /// The main form is told about the change only when it is not in the middle of populating
        /// tables.
        /// </summary>
        private void Table_Changed()
        {
            calc.S01(f1, data);
            cur_list = comparatif.Create_list(data);
            data_change = comparatif.Compare(old_list, cur_list);
            if (!f1.fct.isPopulate) { f1.fct.Tables_Changed(); }
        } // End Of Table_Changed

        #region //------------------------   Events management  --------------------------->
        /// <summary>
        /// Handled shortcuts still go to the base class, and its result is returned. Ctrl+D needs a
        /// current row.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Insert a line Ctrl + Shift + 1
            if (keyData == (Keys.Control | Keys.Shift | Keys.D1))
            {
                fct.Add_Row(); Table_Changed();
            }
            // Delete a line Ctrl + D
            else if (keyData == (Keys.Control | Keys.D) && data.CurrentRow != null)
            {
                current_row = data.CurrentRow.Index;
                fct.Rem_Row(); Table_Changed();
            }
            // Recalculate Ctrl + R
            else if (keyData == (Keys.Control | Keys.R))
            { Table_Changed(); }
            return base.ProcessCmdKey(ref msg, keyData);
        } // End of Process Command Key

        private void Button_Add(object sender, EventArgs e)
        {
            // Added just above the total row.
            current_row = data.Rows.Count - 1;
            fct.Add_Row();
            Table_Changed();
        } // End of Button_Add

        private void Button_Delete(object sender, EventArgs e)
        {
            // When no row is current, the last known current_row is used.
            if (data.CurrentRow != null) { current_row = data.CurrentRow.Index; }
            fct.Rem_Row();
            Table_Changed();
        } // End of Button_Delete

        private void Button_Calcul(object sender, EventArgs e)
        {
            Table_Changed();
        } // End of Button_Calcul

        private void Cell_End(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewCell cell = data.Rows[e.RowIndex].Cells[e.ColumnIndex];
            current_row = e.RowIndex;
            // Validates the cell against its column format, tax year and language. The result is
            // not used here, while paste clears a bad value.
            Getting.IsBadFormat(cell, data.Columns[e.ColumnIndex].DefaultCellStyle.Format, f1.pref.taxyear, f1.pref.program_langue);
            Table_Changed();
        } // End of Cell_End

        private void Cell_Enter(object sender, DataGridViewCellEventArgs e)
        {
            current_row = e.RowIndex;
        } // End of Cell_Enter

        /// <summary>
        /// The editing control is reused between cells, so both filters are removed before one is
        /// added, which stops handlers from piling up. Unformatted columns such as the description
        /// get no filter.
        /// </summary>
        private void Cell_Keypress(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // The cast works because InitializeComponent creates only text box columns.
            var control = (DataGridViewTextBoxEditingControl)e.Control;
            control.KeyPress -= Key_Evenement.IsDate_Keypress;
            control.KeyPress -= Key_Evenement.IsNumber_Keypress;
            if (e.CellStyle.Format == "dd/MM")
            { control.KeyPress += Key_Evenement.IsDate_Keypress; }
            else if (e.CellStyle.Format == "N4" || e.CellStyle.Format == "N2" || e.CellStyle.Format == "N0")
            { control.KeyPress += Key_Evenement.IsNumber_Keypress; }
        } // End of Cell_Keypress

        /// <summary>
        /// Copy does not count as a change; paste counts only when SetPaste returns true, and
        /// Delete always counts. current_row follows the current cell afterwards.
        /// </summary>
        private void Key_down(object sender, KeyEventArgs e)
        {
            if (data.CurrentCell == null) { return; }
            bool change = false;
            if (e.Control && e.KeyCode == Keys.C)
            { copie.SetCopy(data); }
            else if (e.Control && e.KeyCode == Keys.V)
            {
                if (copie.SetPaste(data))
                {
                    // Remove the badly formatted value
                    if (Getting.IsBadFormat(data.CurrentCell, data.Columns[data.CurrentCell.ColumnIndex].DefaultCellStyle.Format, f1.pref.taxyear, f1.pref.program_langue))
                    { data.CurrentCell.ErrorText = string.Empty; data.CurrentCell.Value = string.Empty; }
                    change = true;
                }
            }
            else if (e.KeyCode == Keys.Delete)
            {
                data.CurrentCell.ErrorText = string.Empty;
                copie.SetDelete(data);
                change = true;
            }
            if (change) { Table_Changed(); }
            current_row = data.CurrentCell.RowIndex;
        } // End of Key_down
        #endregion // End of Event management

        #region //-----------------   ContextMenu actions   ------------------------->
        /// <summary>
        /// Right clicks only. The menu items are enabled from Getting.ConversionType of the row's
        /// date cell.
        /// </summary>
        private void Context_Open(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) { return; }
            current_row = e.RowIndex;
            cont.S01_Enabled(Getting.ConversionType(data.Rows[current_row].Cells[1]));
            cont.Show(data, new Point(e.X, e.Y));
        }  // End of Context_Open

        /// <summary>
        /// Index 0 adds a row and 1 removes one; any other item only recalculates.
        /// </summary>
        private void Context_Click(object sender, EventArgs e)
        {
            switch (((MenuItem)sender).Index)
            {
                case 0: fct.Add_Row(); break;
                case 1: fct.Rem_Row(); break;
            }
            Table_Changed();
        }  // End of Context_Click
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The description column accepts 60 characters and every other column 14. The number
        /// column is 40 pixels wide and does not fill.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabletitle = new System.Windows.Forms.Label();
            this.data = new System.Windows.Forms.DataGridView();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnRecalc = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.data)).BeginInit();
            this.SuspendLayout();
            // 
            // tabletitle
            // 
            this.tabletitle.AutoSize = true;
            this.tabletitle.Font = new System.Drawing.Font("Segoe UI", 11.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))));
            this.tabletitle.Location = new System.Drawing.Point(528, 2);
            this.tabletitle.Name = "tabletitle";
            this.tabletitle.Text = "Titre";
            // 
            // data
            // 
            this.data.AllowUserToAddRows = false;
            this.data.AllowUserToResizeRows = false;
            this.data.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.data.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.data.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            for (int c = 0; c < 15; c++)
            {
                this.data.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn { MaxInputLength = c == 2 ? 60 : 14, MinimumWidth = c == 0 ? 40 : 5, Width = c == 0 ? 40 : 70 });
            }
            this.data.Location = new System.Drawing.Point(99, 28);
            this.data.Name = "data";
            this.data.Size = new System.Drawing.Size(993, 245);
            this.data.TabIndex = 1;
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnAdd.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.btnAdd.Location = new System.Drawing.Point(3, 150);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(90, 23);
            this.btnAdd.TabIndex = 5;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnDelete.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.btnDelete.Location = new System.Drawing.Point(3, 192);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(90, 23);
            this.btnDelete.TabIndex = 6;
            this.btnDelete.Text = "Delete";
            this.btnDelete.UseVisualStyleBackColor = true;
            // 
            // btnRecalc
            // 
            this.btnRecalc.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnRecalc.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.btnRecalc.Location = new System.Drawing.Point(3, 234);
            this.btnRecalc.Name = "btnRecalc";
            this.btnRecalc.Size = new System.Drawing.Size(90, 23);
            this.btnRecalc.TabIndex = 7;
            this.btnRecalc.Text = "Calc";
            this.btnRecalc.UseVisualStyleBackColor = true;
            // 
            // S01
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnRecalc);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.data);
            this.Controls.Add(this.tabletitle);
            this.Name = "S01";
            this.Size = new System.Drawing.Size(1095, 288);
            ((System.ComponentModel.ISupportInitialize)(this.data)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private IContainer components;
        internal Label tabletitle;
        public DataGridView data;
        public Button btnAdd;
        public Button btnDelete;
        public Button btnRecalc;
    }
}

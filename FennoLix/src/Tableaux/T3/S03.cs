/*
 * Hosts an editable twelve-column grid inside the main form's lower split panel, with buttons,
 * keyboard shortcuts and a row-header context menu that add or remove rows through S03_Fct. User
 * edits end in Table_Changed, which reruns S03_Calc when the date or a column from face value
 * onward was current. It then rebuilds cur_list from the grid and stores in data_change the result
 * of comparing it with old_list. old_list is the snapshot taken at load, reset or save
 * (Generate_Lists, Table_Saved), so the pair tracks edits since then. Populate_From_File, Language
 * and Reset detach the edit handlers while they rewrite the grid, then reattach them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FennoLix.Contexts;
using FennoLix.Forms;
using FennoLix.Utiles;

namespace FennoLix.Tableaux.T3
{
    public class S03 : UserControl
    {
        /// <summary>
        /// Builds list snapshots of the grid and compares two of them; its result becomes
        /// data_change.
        /// </summary>
        private readonly Comparatif comparatif;

        private readonly MainForm f1;

        private readonly S03_Calc calc;

        private readonly S03_Langue langue;

        /// <summary>
        /// Row-header context menu; Context_Click maps items 1 to 3 to adding a kind-2 row, adding
        /// a kind-3 row and removing the row.
        /// </summary>
        public Contexte menu;

        public Copie copie;  // Clipboard manager

        public S03_Fct fct;

        /// <summary>
        /// Last grid position the user touched, set by the cell, key and menu handlers and read
        /// back by SetFocus.
        /// </summary>
        public int current_row;

        public int current_cel;

        /// <summary>
        /// Holds comparatif.Compare(old_list, cur_list), refreshed by every Table_Changed and
        /// Generate_Lists call.
        /// </summary>
        public bool data_change;

        /// <summary>
        /// Column keys in grid order: Initialize_Page names column c with colnames[c], and
        /// Populate_From_File looks up DataTable columns by these same keys, so the array must keep
        /// twelve entries in the designer's column order.
        /// </summary>
        public string[] colnames = { "number", "date", "description", "type", "facevalue", "acb", "proceed", "effectivedate", "dayshold", "leap", "interest", "gains" };

        public string[] types = new string[3];

        public string[] response = new string[3];

        /// <summary>
        /// Snapshot taken when the table was last loaded, reset or saved; cur_list is rebuilt from
        /// the grid on each change and compared against it.
        /// </summary>
        public List<string[]> old_list = new List<string[]>();

        public List<string[]> cur_list = new List<string[]>();

        /// <summary>
        /// Order matters: f1 must be set before Initialize_Page, which adds the control to
        /// f1.Split.Panel2 and sizes it from that panel. The total line and line numbers exist
        /// before Generate_Lists, so the first snapshot includes them, and handlers are attached
        /// last, once the grid is built.
        /// </summary>
        public S03(MainForm mainform)
        {
            Name = "S03";
            InitializeComponent();
            f1 = mainform;

            menu = new Contexte(4);
            copie = new Copie();
            comparatif = new Comparatif();
            fct = new S03_Fct(f1, this);
            langue = new S03_Langue();
            calc = new S03_Calc();

            // Item 0 would add a kind-1 row (see Context_Click); hiding it leaves only kinds 2 and
            // 3 reachable from the menu.
            menu.MenuItems[0].Visible = false;

            Initialize_Page();
            fct.Add_Total();
            fct.SetLinenumbers();
            Generate_Lists();  // Routine to create the backup list and initial compare
            Language();
            Evenements();
        }

        /********************************************************************/
        #region //------------------------  Languages management   ------------------------->
        // Change the spoken language
        public void Language()
        {
            Disable_Enable_Events(false);
            if (f1.pref.program_langue == "F")
            {
                langue.French(this, f1.pref.shortcuts);  // Change language to French
                // Both snapshots are translated in the same way as the control, so old_list and
                // cur_list stay in the same language as each other.
                langue.Sommaire(old_list);
                langue.Sommaire(cur_list);
                langue.Type_F(old_list);
                langue.Type_F(cur_list);
            }
            else
            {
                langue.English(this, f1.pref.shortcuts);  // Change language to English
                langue.Summary(old_list);
                langue.Summary(cur_list);
                langue.Type_E(old_list);
                langue.Type_E(cur_list);
            }
            fct.Resizing();
            Disable_Enable_Events(true);
        } // End of Language
        /// <summary>
        /// Unlike Populate_From_File, this leaves old_list untouched, so Table_Changed compares the
        /// imported rows with the previous snapshot and data_change reflects the import; f1's
        /// Tables_Changed is still skipped while f1.fct.isPopulate is set.
        /// </summary>
        public void Populate_From_Excel(List<string[]> liste)
        {
            fct.Populate(liste);  // Populate the table
            calc.S03(f1, this);  // Interest, gains and totals, as entering them gives
            Language();  // Change translations
            Table_Changed();
        } // End of Populate_From_Excel

        /// <summary>
        /// Rebuilds the grid from a DataTable whose column names match colnames, then takes a fresh
        /// snapshot so the loaded state becomes the new baseline.
        /// </summary>
        public void Populate_From_File(System.Data.DataTable table)
        {
            Disable_Enable_Events(false);
            data.Rows.Clear();
            int ct = table.Rows.Count;
            // One row fewer than the table has is requested before the total line. Example: a
            // 5-row table gives 4 Add_Row calls plus Add_Total, and the copy loop below writes
            // table rows 0 to 4 into grid rows 0 to 4 by index. An empty table gets only the total
            // line.
            for (int c = 0; c < (ct - 1); c++) { fct.Add_Row(0, false); }
            fct.Add_Total();
            for (int r = 0; r < table.Rows.Count; r++)
            {
                System.Data.DataRow rw = table.Rows[r];
                foreach (string name in colnames)
                {
                    // A name missing from the DataTable makes rw[name] throw; the empty catch
                    // skips that cell and keeps loading the rest.
                    try
                    {
                        object val = rw[name];
                        if (val != null) { data.Rows[r].Cells[name].Value = val; }
                    }
                    catch (Exception) { }
                }
            }
            // Interest and gains are recalculated before the snapshot, so the computed values are
            // part of old_list.
            calc.S03(f1, this);
            Generate_Lists();
            Language();
            Disable_Enable_Events(true);
        } // End of Populate_From_File
        #endregion // End of Languages management
        /*******************************************************************/

        public void Reset_Table()
        {
            Disable_Enable_Events(false);
            Reset();
            Disable_Enable_Events(true);
        } // End of Reset_Table

        /// <summary>
        /// With fewer than two rows (for instance after Reset, which leaves only the line from
        /// Add_Total) nothing is selected and the stored position goes back to 0,0. Otherwise the
        /// cell at current_row and current_cel is selected and focused, which expects that position
        /// to still exist.
        /// </summary>
        public void SetFocus()
        {
            int rowmax = data.Rows.Count;
            data.ClearSelection();

            if (rowmax < 2)
            {
                current_row = 0;
                current_cel = 0;
                return;
            }

            data.CurrentCell = data.Rows[current_row].Cells[current_cel];
            data.CurrentCell.Selected = true;
            data.Focus();
        } // End of SetFocus

        /// <summary>
        /// Both lists come from the same grid, so the compare inside Table_Changed starts from
        /// identical snapshots; Table_Changed may also rerun the calculation, depending on the
        /// current column.
        /// </summary>
        public void Table_Saved() // Update the lists after a saving
        {
            old_list = comparatif.Create_list(data);
            cur_list = comparatif.Create_list(data);  // Memorize in list
            Table_Changed(); // Update text
        } // End of Table_Saved

        #region //-------------------  Events management   --------------------------->
        /// <summary>
        /// Attaches Cell_Begin and Cell_End on true and detaches them on false; callers pair a
        /// false call with a true call around bulk changes.
        /// </summary>
        private void Disable_Enable_Events(bool isActive)
        {
            if (isActive)
            {
                data.CellBeginEdit += Cell_Begin;
                data.CellEndEdit += Cell_End;
                return;
            }
            data.CellBeginEdit -= Cell_Begin;
            data.CellEndEdit -= Cell_End;
        } // Disable_Enable_Events

        /// <summary>
        /// Wires the grid, menu and button handlers; the constructor calls it once, as its last
        /// step.
        /// </summary>
        private void Evenements()  // Prepare the events for the table
        {
            // Context menu of a row header (Mono raises no RowHeaderMouseClick, so the grid's click is used)
            data.MouseClick += (s, e) => { DataGridView.HitTestInfo hit = data.HitTest(e.X, e.Y); if (hit.Type == DataGridViewHitTestType.RowHeader) { Context_Open(s, new DataGridViewCellMouseEventArgs(-1, hit.RowIndex, e.X, e.Y, e)); } };
            data.EditingControlShowing += Cell_Keypress;  // Intercept key pressed for a cell
            data.CellEndEdit += Cell_End;  // Table_Changed actions
            data.KeyDown += Key_down;  // Copy, paste and delete

            // Code behind the ContextMenu
            foreach (MenuItem item in menu.MenuItems) { item.Click += Context_Click; }

            // Buttons events
            btnAddBill.Click += Button_Bill;
            btnAddnote.Click += Button_Note;
            btnRecalc.Click += Button_Calcul;
        } // End of Evenements

        /// <summary>
        /// Create the backup list and the initial compare
        /// </summary>
        private void Generate_Lists()
        {
            old_list = comparatif.Create_list(data);
            cur_list = comparatif.Create_list(data);  // Memorize in list
            // Both lists were just built from the same grid, so data_change gets Compare's result
            // for two equal snapshots.
            data_change = comparatif.Compare(old_list, cur_list);
        }  // End of Generate_Lists
        #endregion // End of Event management
        /*-------------------------------------------------------------------*/

        /// <summary>
        /// Initialize the table
        /// </summary>
        private void Initialize_Page()
        {
            // Column c takes colnames[c]; the loop relies on the designer's twelve columns
            // matching the twelve names.
            for (int c = 0; c < data.ColumnCount; c++)
            {
                data.Columns[c].Name = colnames[c];
                data.Columns[c].SortMode = DataGridViewColumnSortMode.NotSortable;
                data.Columns[c].HeaderCell.Style.Alignment = DataGridViewContentAlignment.BottomCenter;
                data.Columns[c].HeaderCell.Style.Font = new Font("Segoe UI", 8F, FontStyle.Bold);
                // The line-number column keeps a fixed width, while the other eleven share the
                // remaining width.
                data.Columns[c].AutoSizeMode = c == 0
                                               ? DataGridViewAutoSizeColumnMode.None
                                               : DataGridViewAutoSizeColumnMode.Fill;
                // Formats by index: 0 (line number) and 8 (days) as whole numbers, 1 as a
                // day/month/year date, 2, 3 and 9 unformatted, and 4 to 7, 10 and 11 with two
                // decimals. Cell_Keypress picks its key filter from these format strings, so
                // changing one also changes which keys that column accepts.
                if (c == 0)
                {
                     data.Columns[c].DefaultCellStyle.Alignment = DataGridViewContentAlignment.BottomRight;
                     data.Columns[c].DefaultCellStyle.Format = "N0";
                }
                else if (c == 1)
                {
                     data.Columns[c].DefaultCellStyle.Alignment = DataGridViewContentAlignment.BottomCenter;
                     data.Columns[c].DefaultCellStyle.Format = "dd/MM/yyyy";
                }
                else if (c == 2 || c == 3 || c == 9)
                {
                     data.Columns[c].DefaultCellStyle.Alignment = DataGridViewContentAlignment.BottomCenter;
                }
                else if (c == 8)  // Days
                {
                   data.Columns[c].DefaultCellStyle.Alignment = DataGridViewContentAlignment.BottomCenter;
                   data.Columns[c].DefaultCellStyle.Format = "N0";
                }
                else
                {
                     data.Columns[c].DefaultCellStyle.Alignment = DataGridViewContentAlignment.BottomCenter;
                     data.Columns[c].DefaultCellStyle.Format = "N2";
                }
                data.Columns[c].DefaultCellStyle.Font = new Font("Segoe UI", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
            }
            data.MultiSelect = false;
            data.ClearSelection();

            // Set the visual part
            f1.Split.Panel2.Controls.Add(this);
            Location = new Point(0, 10);
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            // Fills Panel2 less a 10-pixel margin and starts hidden.
            Size = new Size(f1.Split.Panel2.Size.Width - 10, f1.Split.Panel2.Size.Height - 10);
            TabIndex = 200;
            Visible = false;

        } // End of Initialize page

        /// <summary>
        /// Clear the table
        /// </summary>
        private void Reset()
        {
            // Empties the grid back to the line from Add_Total, renumbers it and takes a fresh
            // snapshot, so the cleared table becomes the new baseline.
            Disable_Enable_Events(false);
            data.Rows.Clear();
            fct.Add_Total();
            fct.SetLinenumbers();
            Generate_Lists();  // Reset comparaison lists
            Disable_Enable_Events(true);
        } // End of Reset

        private void Table_Changed()
        {
            // Column 0 is used when no cell is current. Example: an edit in column 2 (description)
            // or 3 (type) skips S03_Calc, while column 1 (date) or columns 4 to 11 rerun it.
            int column = data.CurrentCell != null ? data.CurrentCell.ColumnIndex : 0;

            // If the date or an amount changed, recalculate
            if (column == 1 || column > 3) { calc.S03(f1, this); }

            cur_list = comparatif.Create_list(data);  // Memorize in list
            // Compare to see if anything change
            data_change = comparatif.Compare(old_list, cur_list);

            // The main form is told about the change only outside its populate phase.
            if (!f1.fct.isPopulate) { f1.fct.Tables_Changed(); }
        } // End Of Table_Changed
        #region //------------------------   Events management  --------------------------->

        /// <summary>
        /// Catch the key matching the shortcuts and call the associate method
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The key sums are Ctrl+1 and Ctrl+2: LButton, ShiftKey and Space add up to the value
            // of D1, and RButton, ShiftKey and Space add up to D2. This matches the (Ctrl + 1) and
            // (Ctrl + 2) labels, and adding Shift selects the upward variants.
            bool change = false;
            // Col_Ctr_Space Add new line Down
            if (keyData == (Keys.Control | Keys.LButton | Keys.ShiftKey | Keys.Space))
            {
		// Ctrl+1 first moves current_row to the last row; the Shift form keeps current_row as set
		// by the last click or edit.
		current_row = data.Rows.Count - 1;
                fct.Add_Row(2, false); change = true;
            }
            // Col_Ctr_Shift_Space Add new line Up
            else if (keyData == (Keys.Shift | Keys.Control | Keys.LButton | Keys.ShiftKey | Keys.Space))
            { fct.Add_Row(2, true); change = true; }
            
            // Note_Ctr_Space Add new line Down
            if (keyData == (Keys.Control | Keys.RButton | Keys.ShiftKey | Keys.Space))
            {
		// Same pattern as Ctrl+1, with row kind 3.
		current_row = data.Rows.Count - 1;
                fct.Add_Row(3, false); change = true;
            }
            // Note_Ctr_Shift_Space Add new line Up
            else if (keyData == (Keys.Shift | Keys.Control | Keys.RButton | Keys.ShiftKey | Keys.Space))
            { fct.Add_Row(3, true); change = true; }

            // Delete a line Ctr - D
            else if (keyData == (Keys.D | Keys.Control))
            {
                // Example: with 6 rows and the cursor on row 5, the last, current_row becomes 4
                // before Rem_Row. When the last row is index 0 or 1, there is no step back.
                current_row = data.CurrentRow.Index;
                if (current_row == data.Rows.Count -1 && current_row > 1) { current_row--; }
		fct.Rem_Row(); change = true;
            }

            // Recalculate Ctrl-R
            else if (keyData == (Keys.R | Keys.Control))
            { Table_Changed(); }

            // Ctrl+R calls Table_Changed itself and leaves change false, so Table_Changed runs
            // once.
            if (change) { Table_Changed(); }
            // The base result is returned for every key, so the shortcuts also continue through
            // normal key processing.
            return base.ProcessCmdKey(ref msg, keyData);
        } // End of Process Command Key

        private void Button_Bill(object sender, EventArgs e)
        {
            // Adds the same row kind as Ctrl+1, but without first moving current_row to the last
            // row.
            fct.Add_Row(2, false);
            Table_Changed();
        } // End of Button_Bill

        private void Button_Calcul(object sender, EventArgs e)
        {
            Table_Changed();
        } // End of Button_Calcul

        private void Button_Note(object sender, EventArgs e)
        {
            fct.Add_Row(3, false);
            Table_Changed();
        } // End of Button_Note

        private void Cell_Begin(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Not active at this time
        } // End of Cell_Begin

        private void Cell_End(object sender, DataGridViewCellEventArgs e)
        {
            // A null Value is treated as the total line: no position is recorded and no validation
            // is done, but Table_Changed still runs.
            DataGridViewCell cell = data.Rows[e.RowIndex].Cells[e.ColumnIndex];
            if (cell.Value != null)  // Not on the total line
            {
                current_row = e.RowIndex;
                current_cel = e.ColumnIndex;

                if (cell != null)
                {
                    // Checks the edited value against the column's format string, passing the tax
                    // year and the program language along.
                    Getting.IsBadFormat(cell, data.Columns[e.ColumnIndex].DefaultCellStyle.Format, f1.pref.taxyear, f1.pref.program_langue);
                }
            }
            Table_Changed();
        } // End of Cell_End

        private void Cell_Enter(object sender, DataGridViewCellEventArgs e)
        {
            // Read-only cells are skipped by sending a Tab keystroke, which moves on to the next
            // cell; the position is still recorded for the cell just entered.
            if (data.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly)
            { System.Windows.Forms.SendKeys.Send("{tab}"); }
            current_row = e.RowIndex;
            current_cel = e.ColumnIndex;
        } // End of Cell_Enter

        private void Cell_Keypress(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // The cast holds because every grid column is a text box column. The grid reuses its
            // editing control across cells, so both filters are removed first; otherwise filters
            // from earlier cells would pile up.
            var control = (DataGridViewTextBoxEditingControl)e.Control;

            control.KeyPress -= Key_Evenement.IsDate_Keypress;
            control.KeyPress -= Key_Evenement.IsNumber_Keypress;

            // Date columns get the date filter and N4, N2 and N0 columns the number filter;
            // columns with no format (2, 3 and 9) accept any key.
            if (e.CellStyle.Format == "dd/MM/yyyy")
            { control.KeyPress += Key_Evenement.IsDate_Keypress; }

            else if (e.CellStyle.Format == "N4" || e.CellStyle.Format == "N2" || e.CellStyle.Format == "N0")
            { control.KeyPress += Key_Evenement.IsNumber_Keypress; }
        } // End of Cell_Keypress

        private void Key_down(object sender, KeyEventArgs e)
        {
            bool change = false;
            // Copy
            if (e.Control && e.KeyCode == Keys.C)
            { copie.SetCopy(data); }

            // Paste
            else if (e.Control && e.KeyCode == Keys.V)
            {
                // After a successful paste the current cell is validated; a bad value is blanked
                // along with its error text instead of staying flagged.
                if (copie.SetPaste(data))
                {
                    // Remove the badly formatted value
                    if (Getting.IsBadFormat(data.CurrentCell, data.Columns[data.CurrentCell.ColumnIndex].DefaultCellStyle.Format, f1.pref.taxyear, f1.pref.program_langue))
                    { data.CurrentCell.ErrorText = string.Empty; data.CurrentCell.Value = string.Empty; }
                    change = true;
                }
            }

            // Suppr
            else if (e.KeyCode == Keys.Delete)
            {
                // The error text is cleared first, so a deleted bad value leaves no marker behind.
                data.CurrentCell.ErrorText = string.Empty;
                copie.SetDelete(data);
                change = true;
            }

            if (change) { Table_Changed(); }
            // The position is recorded after every key, not only after the handled ones.
            current_row = data.CurrentRow.Index;
            current_cel = data.CurrentCell.ColumnIndex;
        } // End of Key_down
        #endregion // End of Event management

        #region //-----------------   ContextMenu actions   ------------------------->
        private void Context_Open(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only right clicks open the menu; its items are enabled from the row's type before it
            // is shown at the click point.
            if (e.Button != MouseButtons.Right) { return; }
            // Row-header selection lets the clicked header select the whole row.
            data.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;

            current_row = e.RowIndex;
            menu.S03_Enabled(Getting.ConversionType(data.Rows[current_row].Cells["type"]));
            menu.Show(data, new Point(e.X, e.Y));
        }  // End of Context_Open

        private void Context_Click(object sender, EventArgs e)
        {
            // The menu index picks the action; the add items pass the up flag and act at the
            // current_row set by Context_Open.
            switch(((MenuItem)sender).Index)  // Actions connecter au context menu
            {
                case 0: fct.Add_Row(1, true); break;
                case 1: fct.Add_Row(2, true); break;
                case 2: fct.Add_Row(3, true); break;
                case 3: fct.Rem_Row(); break;
            }
            Table_Changed();
        }  // End of Context_Click
	#endregion // End of Context Menu

        protected override void Dispose(bool disposing)
        {
            // Releases the designer container before the base control is disposed.
            if ((disposing) && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the title label, the twelve text columns, the Bill, Notes and Calc
        /// buttons with their shortcut labels, and a print document. Cell_Begin and Cell_Enter are
        /// hooked here, and the remaining handlers in Evenements.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.tabletitle = new System.Windows.Forms.Label();
            this.data = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column11 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column12 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnAddnote = new System.Windows.Forms.Button();
            this.btnAddBill = new System.Windows.Forms.Button();
            this.pDoc = new System.Drawing.Printing.PrintDocument();
            this.lblBillShortcut = new System.Windows.Forms.Label();
            this.lblNoteShortcut = new System.Windows.Forms.Label();
            this.btnRecalc = new System.Windows.Forms.Button();
            this.lblRecalcShortcut = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.data)).BeginInit();
            this.SuspendLayout();
            // 
            // tabletitle
            // 
            this.tabletitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabletitle.AutoSize = true;
            this.tabletitle.Font = new System.Drawing.Font("Segoe UI", 11.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))));
            this.tabletitle.Location = new System.Drawing.Point(528, 2);
            this.tabletitle.Name = "tabletitle";
            this.tabletitle.Size = new System.Drawing.Size(43, 20);
            this.tabletitle.TabIndex = 1;
            this.tabletitle.Text = "Titre";
            // 
            // data
            // 
            this.data.AllowUserToAddRows = false;
            this.data.AllowUserToResizeRows = false;
            this.data.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.data.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.ColumnHeader;
            this.data.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.data.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.data.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4,
            this.Column5,
            this.Column6,
            this.Column7,
            this.Column8,
            this.Column9,
            this.Column10,
            this.Column11,
            this.Column12});
            this.data.Location = new System.Drawing.Point(99, 28);
            this.data.Name = "data";
            this.data.Size = new System.Drawing.Size(993, 245);
            this.data.TabIndex = 1;
            this.data.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.Cell_Begin);
            this.data.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.Cell_Enter);
            // 
            // Column1
            // 
            this.Column1.FillWeight = 50F;
            this.Column1.HeaderText = "#";
            this.Column1.MaxInputLength = 6;
            this.Column1.MinimumWidth = 50;
            this.Column1.Name = "Column1";
            this.Column1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column1.Width = 50;
            // 
            // Column2
            // 
            this.Column2.HeaderText = "Date";
            this.Column2.MaxInputLength = 10;
            this.Column2.Name = "Column2";
            this.Column2.Width = 55;
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column3.HeaderText = "Desc";
            this.Column3.MaxInputLength = 30;
            this.Column3.Name = "Column3";
            this.Column3.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // Column4
            // 
            this.Column4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column4.HeaderText = "Type";
            this.Column4.MaxInputLength = 12;
            this.Column4.Name = "Column4";
            // 
            // Column5
            // 
            this.Column5.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column5.HeaderText = "Face value";
            this.Column5.MaxInputLength = 12;
            this.Column5.Name = "Column5";
            // 
            // Column6
            // 
            this.Column6.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column6.HeaderText = "ACB";
            this.Column6.MaxInputLength = 12;
            this.Column6.Name = "Column6";
            // 
            // Column7
            // 
            this.Column7.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column7.HeaderText = "Proceed";
            this.Column7.MaxInputLength = 12;
            this.Column7.Name = "Column7";
            // 
            // Column8
            // 
            this.Column8.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column8.HeaderText = "Rate";
            this.Column8.MaxInputLength = 12;
            this.Column8.Name = "Column8";
            // 
            // Column9
            // 
            this.Column9.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle1.Format = "N0";
            dataGridViewCellStyle1.NullValue = null;
            this.Column9.DefaultCellStyle = dataGridViewCellStyle1;
            this.Column9.HeaderText = "Days held";
            this.Column9.MaxInputLength = 3;
            this.Column9.Name = "Column9";
            this.Column9.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // Column10
            // 
            this.Column10.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column10.HeaderText = "Leap";
            this.Column10.MaxInputLength = 3;
            this.Column10.Name = "Column10";
            // 
            // Column11
            // 
            this.Column11.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column11.HeaderText = "Interset";
            this.Column11.MaxInputLength = 12;
            this.Column11.Name = "Column11";
            // 
            // Column12
            // 
            this.Column12.HeaderText = "Gain loss";
            this.Column12.MaxInputLength = 12;
            this.Column12.Name = "Column12";
            this.Column12.Width = 75;
            // 
            // btnAddnote
            // 
            this.btnAddnote.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAddnote.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.btnAddnote.Location = new System.Drawing.Point(3, 192);
            this.btnAddnote.Name = "btnAddnote";
            this.btnAddnote.Size = new System.Drawing.Size(90, 23);
            this.btnAddnote.TabIndex = 5;
            this.btnAddnote.Text = "Notes";
            this.btnAddnote.UseVisualStyleBackColor = true;
            // 
            // btnAddBill
            // 
            this.btnAddBill.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAddBill.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.btnAddBill.Location = new System.Drawing.Point(3, 150);
            this.btnAddBill.Name = "btnAddBill";
            this.btnAddBill.Size = new System.Drawing.Size(90, 23);
            this.btnAddBill.TabIndex = 5;
            this.btnAddBill.Text = "Bill";
            this.btnAddBill.UseVisualStyleBackColor = true;
            // 
            // pDoc
            // 
            this.pDoc.DocumentName = "Table 01";
            // 
            // lblBillShortcut
            // 
            this.lblBillShortcut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblBillShortcut.AutoSize = true;
            this.lblBillShortcut.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBillShortcut.Location = new System.Drawing.Point(23, 176);
            this.lblBillShortcut.Name = "lblBillShortcut";
            this.lblBillShortcut.Size = new System.Drawing.Size(51, 13);
            this.lblBillShortcut.TabIndex = 200;
            this.lblBillShortcut.Text = "(Ctrl + 1)";
            // 
            // lblNoteShortcut
            // 
            this.lblNoteShortcut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblNoteShortcut.AutoSize = true;
            this.lblNoteShortcut.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNoteShortcut.Location = new System.Drawing.Point(23, 218);
            this.lblNoteShortcut.Name = "lblNoteShortcut";
            this.lblNoteShortcut.Size = new System.Drawing.Size(51, 13);
            this.lblNoteShortcut.TabIndex = 201;
            this.lblNoteShortcut.Text = "(Ctrl + 2)";
            // 
            // btnRecalc
            // 
            this.btnRecalc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnRecalc.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.btnRecalc.Location = new System.Drawing.Point(3, 234);
            this.btnRecalc.Name = "btnRecalc";
            this.btnRecalc.Size = new System.Drawing.Size(90, 23);
            this.btnRecalc.TabIndex = 7;
            this.btnRecalc.Text = "Calc";
            this.btnRecalc.UseVisualStyleBackColor = true;
            // 
            // lblRecalcShortcut
            // 
            this.lblRecalcShortcut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblRecalcShortcut.AutoSize = true;
            this.lblRecalcShortcut.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRecalcShortcut.Location = new System.Drawing.Point(23, 260);
            this.lblRecalcShortcut.Name = "lblRecalcShortcut";
            this.lblRecalcShortcut.Size = new System.Drawing.Size(52, 13);
            this.lblRecalcShortcut.TabIndex = 203;
            this.lblRecalcShortcut.Text = "(Ctrl + R)";
            // 
            // S03
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblRecalcShortcut);
            this.Controls.Add(this.btnRecalc);
            this.Controls.Add(this.lblNoteShortcut);
            this.Controls.Add(this.lblBillShortcut);
            this.Controls.Add(this.btnAddBill);
            this.Controls.Add(this.btnAddnote);
            this.Controls.Add(this.data);
            this.Controls.Add(this.tabletitle);
            this.Name = "S03";
            this.Size = new System.Drawing.Size(1095, 288);
            ((System.ComponentModel.ISupportInitialize)(this.data)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private IContainer components;
        internal Label tabletitle;
        /// <summary>
        /// Public, like the position and list fields, so helpers that are handed this control can
        /// read and change the grid.
        /// </summary>
        public DataGridView data;
        internal Button btnAddnote;
        internal Button btnAddBill;
        private System.Drawing.Printing.PrintDocument pDoc;
        private System.Windows.Forms.Label lblBillShortcut;
        private System.Windows.Forms.Label lblNoteShortcut;
        public System.Windows.Forms.Button btnRecalc;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column6;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column7;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column8;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column9;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column10;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column11;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column12;
        private System.Windows.Forms.Label lblRecalcShortcut;
    }
}

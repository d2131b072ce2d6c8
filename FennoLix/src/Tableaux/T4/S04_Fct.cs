/*
 * Supplies the editing helpers behind the S04 expense grid. They add and remove rows, move an
 * edited row so dates stay ascending, and turn client cells into drop-down lists of dependants.
 * They also import rows from a DataTable, copy federal amounts into the provincial column, number
 * rows and lay out labels. The helpers work on the grid and controls of the S04 table given to the
 * constructor and read client and preference data from the main form. old_value and new_value hold
 * the current cell's text as captured by Set_Old_Value and Set_New_Value, so callers can compare
 * values before and after an edit.
 */
using FennoLix.Forms;
using FennoLix.Utiles;
using FennoLix.Warnings;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace FennoLix.Tableaux.T4
{
    public class S04_Fct
    {
        private readonly MainForm f;
        private readonly S04 s;
        public string old_value = string.Empty;
        public string new_value = string.Empty;

        public S04_Fct(MainForm mainform, S04 s04)
        {
            f = mainform;
            s = s04;
        }

        /// <summary>
        /// Returns true as soon as one row has client, date, retailer and federal amount all
        /// filled; rows missing any of these don't count.
        /// </summary>
        public bool Data_Not_Empty()
        {
            for (int i = 0; i < s.data.Rows.Count; i++)
            {
                DataGridViewRow row = s.data.Rows[i];
                if (Getting.StringFromCell(row.Cells["client"]) != string.Empty &&
                    Getting.StringFromCell(row.Cells["date"]) != string.Empty &&
                    Getting.StringFromCell(row.Cells["retailer"]) != string.Empty &&
                    Getting.StringFromCell(row.Cells["fed_amount"]) != string.Empty)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the row at rowindex so that rows from startindex onward stay in ascending date
        /// order, with undated rows after dated ones. When hasCloseRow is set, the last row is left
        /// out of the scan and no row is placed after it. Layout stays suspended for the whole
        /// move.
        /// </summary>
        public void Sort_Date(DataGridView data, int startindex, int rowindex, int colindex, string format, bool hasCloseRow)
        {
            DataGridViewCell cell = data.Rows[rowindex].Cells[colindex];
            int rowsCount = hasCloseRow ? data.Rows.Count - 1 : data.Rows.Count;
            int index = -1;
            data.SuspendLayout();
            // An undated row goes just before the first other undated row, or to the end when
            // there is none.
            if (cell.Value == null || cell.Value.ToString() == string.Empty)
            {
                for (int i = startindex; i < rowsCount; i++)
                {
                    if (i != rowindex)
                    {
                        DataGridViewCell cell_to_compare = data.Rows[i].Cells[colindex];
                        if (cell_to_compare.Value == null || cell_to_compare.Value.ToString() == string.Empty)
                        {
                            index = i;
                            break;
                        }
                    }
                }

                DataGridViewRow temprow = data.Rows[rowindex];
                if (index < 0)
                {
                    index = rowsCount - 1;
                    data.Rows.RemoveAt(rowindex);
                    data.Rows.Insert(index, temprow);
                }
                else if (index > rowindex + 1)
                {
                    // Removing the row shifts later rows up by one, hence the decrement. Example:
                    // with rowindex 2 and the first other empty row at 5, row 2 is removed and
                    // reinserted at 4, directly above the former row 5. If that empty row is
                    // already next, or is above, nothing moves.
                    index--;
                    data.Rows.RemoveAt(rowindex);
                    data.Rows.Insert(index, temprow);
                }
            }
            else
            {
                // Finds the first row whose date is later than the edited one, or that has no
                // date. index is set to i + 1 after each earlier or equal row, so when no such row
                // exists index ends at rowsCount, meaning after the last row. The edited row
                // itself compares equal and is passed over.
                DateTime dt_to_insert = DateTime.ParseExact(cell.Value.ToString(), format, CultureInfo.InvariantCulture);
                for (int i = startindex; i < rowsCount; i++)
                {
                    DataGridViewCell cell_to_compare = data.Rows[i].Cells[colindex];
                    if (cell_to_compare.Value != null)
                    {
                        if (cell_to_compare.Value.ToString() != string.Empty)
                        {
                            DateTime dt_compare = DateTime.ParseExact(cell_to_compare.Value.ToString(), format, CultureInfo.InvariantCulture);
                            if (DateTime.Compare(dt_to_insert, dt_compare) < 0)
                            {
                                index = i;
                                break;
                            }
                        }
                        else
                        {
                            index = i;
                            break;
                        }
                    }
                    else
                    {
                        index = i;
                        break;
                    }
                    index = i + 1;
                }

                if (index > -1)
                {
                    try
                    {
                        // Insertion positions past the original row drop by one because RemoveAt
                        // shifts those rows up. Example: with dates Jan, Mar, Feb and Feb edited
                        // at row 2, Mar at row 1 is later, so index 1 stays and Feb moves to row
                        // 1. With May edited at row 0 above Jan and Feb, index ends at 3, becomes
                        // 2, and May moves to the end.
                        index = index < rowindex ? index : index - 1;
                        DataGridViewRow temprow = data.Rows[rowindex];
                        data.Rows.RemoveAt(rowindex);
                        data.Rows.Insert(index, temprow);
                    }
                    catch (Exception)
                    {
                        Erreurs.E04_Invalid_Operation(f.pref.program_langue);
                    }
                }
            }

            if (index > -1)
            {
                data.CurrentCell.Selected = false;
            }
            data.ResumeLayout();
        }

        /// <summary>
        /// Undoes what Calcul paints: every row gets a white background, black text and empty total
        /// cells.
        /// </summary>
        public void Reset_Color()
        {
            foreach (DataGridViewRow row in s.data.Rows)
            {
                row.DefaultCellStyle.BackColor = Color.White;
                row.DefaultCellStyle.ForeColor = Color.Black;
                row.Cells["total_fed"].Value = null;
                row.Cells["total_pro"].Value = null;
            }
        }

        /// <summary>
        /// With isInsert the new row takes the current row's position and pushes it down, except on
        /// row 0, where it goes after it at 1. Otherwise it is appended, above the closing row when
        /// hasCloseRow is set. Example: five rows with a closing row give index 4, so the closing
        /// row moves to 5. The new row's client cell becomes a combo of dependant, and its second
        /// cell is selected.
        /// </summary>
        public void Row_Addition(DataGridView data, bool hasCloseRow, bool isInsert, List<string> dependant)
        {
            int index = data.Rows.Count > 0 ? data.CurrentRow.Index : 0;
            if (isInsert)
            {
                if (index == 0 && data.Rows.Count > 0)
                {
                    data.Rows.Insert((index = index + 1), new DataGridViewRow());
                }
                else
                {
                    data.Rows.Insert(index, new DataGridViewRow());
                }
            }
            else
            {
                index = data.Rows.Count - 1;
                if (hasCloseRow)
                {
                    data.Rows.Insert(index, new DataGridViewRow());
                }
                else
                {
                    data.Rows.Insert((index = index + 1), new DataGridViewRow());
                }
            }
            Combo_Type(data, index, dependant, "client");
            data.ClearSelection();
            data.Rows[index].Cells[1].Selected = true;
        }

        /// <summary>
        /// Removes the current row. Removing the last row while hasCloseRow is set clears the flag
        /// through the ref parameter, telling the caller the closing row is gone.
        /// </summary>
        public void Row_Removed(DataGridView data, ref bool hasCloseRow)
        {
            int index = data.CurrentRow.Index;
            if (index > -1)
            {
                if (hasCloseRow)
                {
                    if (index == data.Rows.Count - 1)
                    {
                        hasCloseRow = false;
                    }
                }
                data.Rows.RemoveAt(index);
            }
        }

        /// <summary>
        /// Replaces the named cell with a new flat drop-down cell holding liste's entries, showing
        /// its button only while the cell is current. Reset_Combo reads each value before calling
        /// this and writes it back afterwards.
        /// </summary>
        public void Combo_Type(DataGridView data, int rowindex, List<string> liste, string colname)
        {
            DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell
            {
                DisplayStyleForCurrentCellOnly = true,
                FlatStyle = FlatStyle.Flat,
                DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton
            };
            foreach (string lbl in liste)
            {
                cell.Items.Add(lbl);
            }
            data.Rows[rowindex].Cells[colname] = cell;
            // Mono's setter inserts the new cell before the old one instead of replacing it.
            if (data.Rows[rowindex].Cells.Count > data.ColumnCount) { data.Rows[rowindex].Cells.RemoveAt(data.Columns[colname].Index + 1); }
        }

        /// <summary>
        /// Rebuilds the combo in column cellule on every row from the dependant list. A saved value
        /// is restored only if it matches an entry exactly; otherwise the cell is set to an empty
        /// string. Cells that were null stay without a value.
        /// </summary>
        public void Reset_Combo(DataGridView data, List<string> dependant, string cellule)
        {
            for (int i = 0; i < data.Rows.Count; i++)
            {
                object value = data.Rows[i].Cells[cellule].Value;
                Combo_Type(data, i, dependant, cellule);
                if (value != null)
                {
                    if (dependant.FindIndex(x => x == value.ToString()) > -1)
                    {
                        data.Rows[i].Cells[cellule].Value = value;
                    }
                    else
                    {
                        data.Rows[i].Cells[cellule].Value = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Records the current cell's text after an edit; it is null for an empty cell or an empty
        /// grid.
        /// </summary>
        public void Set_New_Value(DataGridView data)
        {
            if (data.Rows.Count > 0)
            {
                if (data.CurrentCell.Value == null)
                {
                    new_value = null;
                }
                else
                {
                    new_value = data.CurrentCell.Value.ToString();
                }
            }
            else
            {
                new_value = null;
            }
        }

        /// <summary>
        /// Records the current cell's text before an edit, or null when the cell has no value.
        /// </summary>
        public void Set_Old_Value(DataGridView data)
        {
            if (data.CurrentCell.Value == null)
            {
                old_value = null;
            }
            else
            {
                old_value = data.CurrentCell.Value.ToString();
            }
        }

        /// <summary>
        /// Copies row i of table into the grid's last row, unless that row is the new-row
        /// placeholder. Read-only cells keep their value, but number is written regardless.
        /// </summary>
        public void Import_From_Datatable(DataGridView data, DataTable table, int i)
        {
            int index = data.Rows.Count - 1;
            if (!data.Rows[index].IsNewRow)
            {
                data.Rows[index].Cells["number"].Value = Getting.StringFromDataTable(table, i, "number", string.Empty);

                if (!data.Rows[index].Cells["date"].ReadOnly)
                {
                    data.Rows[index].Cells["date"].Value = Getting.StringFromDataTable(table, i, "date", string.Empty);
                }
                if (!data.Rows[index].Cells["client"].ReadOnly)
                {
                    string curclient = Getting.StringFromDataTable(table, i, "client", string.Empty);
                    // Client names match the dependant list regardless of case and are stored in
                    // the list's own spelling, so a table value in all lower case still selects
                    // the listed entry. Unknown names leave the cell empty.
                    int j = s.dependant.FindIndex(x => x.ToLower() == curclient.ToLower());
                    if (j > -1)
                    {
                        data.Rows[index].Cells["client"].Value = s.dependant[j];
                    }
                    else
                    {
                        data.Rows[index].Cells["client"].Value = string.Empty;
                    }
                }
                if (!data.Rows[index].Cells["export"].ReadOnly)
                {
                    string curexport = Getting.StringFromDataTable(table, i, "export", string.Empty);
                    // Only True, X or x count as exported and are stored as X; any other value
                    // becomes empty.
                    if (curexport == "True" || curexport == "X" || curexport == "x")
                    {
                        data.Rows[index].Cells["export"].Value = "X";
                    }
                    else
                    {
                        data.Rows[index].Cells["export"].Value = string.Empty;
                    }
                }
                if (!data.Rows[index].Cells["retailer"].ReadOnly)
                {
                    data.Rows[index].Cells["retailer"].Value = Getting.StringFromDataTable(table, i, "retailer", string.Empty);
                }
                if (!data.Rows[index].Cells["description"].ReadOnly)
                {
                    data.Rows[index].Cells["description"].Value = Getting.StringFromDataTable(table, i, "description", string.Empty);
                }
                if (!data.Rows[index].Cells["fed_amount"].ReadOnly)
                {
                    data.Rows[index].Cells["fed_amount"].Value = Getting.StringFromDataTable(table, i, "fed_amount", string.Empty);
                }
                if (!data.Rows[index].Cells["que_amount"].ReadOnly)
                {
                    data.Rows[index].Cells["que_amount"].Value = Getting.StringFromDataTable(table, i, "que_amount", string.Empty);
                }
            }
        }

        public void Fed_Prov_Amount(DataGridViewRow row, int index, string old_value)
        {
            DataGridViewCell cell_fed = row.Cells["fed_amount"];
            DataGridViewCell cell_pro = row.Cells["que_amount"];
            if (index == 6)
            {
                // Si la cellule province est vide ou que l'ancien montant fédéral
                // est pareil au montant provincial dans la ligne, on copie le montant fédéral dans le provincial
                if (Validations.IsCellEmpty(cell_pro))
                {
                    cell_pro.Value = cell_fed.Value;
                }
                else
                {
                    // Both sides are compared as two-decimal N2 text, so an old federal value of
                    // 12.5 matches a provincial 12.50. The provincial amount therefore follows the
                    // federal one only while it still equals the previous federal amount.
                    if (Getting.DoubleFromString(old_value).ToString("N2") == Getting.DoubleFromCell(cell_pro).ToString("N2"))
                    {
                        cell_pro.Value = cell_fed.Value;
                    }
                }
            }
            // For index 7 an existing provincial amount is never overwritten; only an empty one is
            // filled from the federal cell.
            if (index == 7)
            {
                if (Validations.IsCellEmpty(cell_pro))
                {
                    cell_pro.Value = cell_fed.Value;
                }
            }
        }

        /// <summary>
        /// For relation codes 1, 2 and 15 the client column offers every family member's first
        /// name; for any other code it offers only the client's own first name. Reset_Combo then
        /// rebuilds each client cell and blanks names that are no longer in the list.
        /// </summary>
        public void Set_Dependant_From_Family()
        {
            string relation = f.client.relation;
            s.dependant.Clear();
            if (relation == "1" || relation == "2" || relation == "15")
            {
                for (int i = 0; i < f.client.famille.Count; i++)
                {
                    s.dependant.Add(f.client.famille[i].first);
                }
            }
            else
            {
                s.dependant.Add(f.client.first);
            }
            Reset_Combo(s.data, s.dependant, "client");
        }

        /// <summary>
        /// Centres the title and client label horizontally over the grid, and the last-date label
        /// under the date combo's midpoint, keeping their vertical positions. Example: an 800-pixel
        /// grid and a 200-pixel title put the title at x 300.
        /// </summary>
        public void Resizing()
        {
            int x = s.tabletitle.Width / 2;
            int y = s.tabletitle.Location.Y;
            s.tabletitle.Location = new Point((s.data.Width / 2) - x, y);

            x = s.lblLastDate.Width / 2;
            s.lblLastDate.Location = new Point(s.cboDate.Location.X + (s.cboDate.Width / 2) - x, s.lblLastDate.Location.Y);

            s.lblClient.Location = new Point(s.data.Width / 2 - s.lblClient.Width / 2, s.lblClient.Location.Y);
        }

        /// <summary>
        /// Fixes the four amount columns at 80 pixels each.
        /// </summary>
        public void Resizing_Global()
        {
            s.data.Columns["fed_amount"].Width = 80;
            s.data.Columns["que_amount"].Width = 80;
            s.data.Columns["total_fed"].Width = 80;
            s.data.Columns["total_pro"].Width = 80;
        }

        /// <summary>
        /// Selects the client cell of rowindex, or of row 0 when rowindex is negative, and gives
        /// the grid focus; an empty grid is left alone.
        /// </summary>
        public void Set_Focus(int rowindex)
        {
            if (s.data.Rows.Count > 0)
            {
                rowindex = rowindex > -1 ? rowindex : 0;
                s.data.ClearSelection();
                if (rowindex > -1)
                {
                    s.data.Rows[rowindex].Cells["client"].Selected = true;
                }
                s.data.Focus();
            }
        }

        /// <summary>
        /// Gives the current row a number in column 0. An empty row loses its number, and a row
        /// whose number reads as 0 gets one more than the highest positive number in the grid.
        /// Example: existing numbers 1, 4 and 2 give 5, and the first numbered row gets 1. Rows
        /// already numbered keep their number.
        /// </summary>
        public void Numerotation(DataGridView data)
        {
            if (data.CurrentRow != null)
            {
                if (Validations.IsRowEmpty(data.CurrentRow, 0, -1))
                {
                    data.CurrentRow.Cells[0].Value = null;
                    return;
                }

                if (Getting.IntFromCell(data.CurrentRow.Cells[0]) == 0)
                {
                    int index = 0;
                    for (int i = 0; i < data.Rows.Count; i++)
                    {
                        int numero = Getting.IntFromCell(data.Rows[i].Cells[0]);
                        if (numero > 0)
                        {
                            if (numero > index)
                            {
                                index = numero;
                            }
                        }
                    }
                    if (index >= 0)
                    {
                        data.CurrentRow.Cells[0].Value = index + 1;
                    }
                }
            }
        }
    }
}

/*
 * Manages a grid of transaction rows and the DataTable saved from it. It places the title, adds
 * and removes rows, and moves a row whose date was edited to its place by date. It turns each
 * row's type into editable or read-only cells with colors, and rebuilds the type combo box cells
 * in the program language. It also finds opening dates and puts a table into order: OPEN row
 * first, dated rows by date, then undated rows, then the closing row. Every method reads
 * f.pref.program_langue ("F" or "E") and f.pref.taxyear when it is called. Combo_Type replaces the
 * "type" cell, so callers write the type text only after it has run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using FennoLix.Utiles;
using FennoLix.Languages;
using FennoLix.Forms;
using System.Globalization;

namespace FennoLix.Tableaux.T2
{
    /// <summary>
    /// Does not keep the grid itself: each method takes the DataGridView or DataTable it works on,
    /// except Resizing and Data_Not_Empty, which use the grid and title held by s.
    /// </summary>
    public class S02_Fct
    {
        private readonly MainForm f;
        /// <summary>
        /// The string sets for both languages are built once in the constructor; methods pick one
        /// per call from f.pref.program_langue.
        /// </summary>
        private readonly English english = null;
        private readonly French french = null;
        /// <summary>
        /// Supplies the f_tip and e_tip tooltip arrays used by Tax_Tip.
        /// </summary>
        private readonly S02_Langue langue = null;
        private readonly S02 s = null;

        /// <summary>
        /// Creates both string sets and calls Eng() and Fra() on them before any other method can
        /// read their strings.
        /// </summary>
        public S02_Fct(MainForm mainform, S02 s02)
        {
            this.f = mainform;
            this.s = s02;
            this.langue = new S02_Langue();
            this.french = new French();
            this.english = new English();
            this.french.Fra();
            this.english.Eng();
        }

        public void Resizing()
        {
            // Centers the title within Panel2 and keeps its Y. Example: panel 800 wide, title 200
            // wide gives X = 400 - 100 = 300. Integer division drops half pixels.
            int f_half = f.Split.Panel2.Size.Width / 2;
            int s_half = s.tabletitle.Width / 2;
            int y_title = s.tabletitle.Location.Y;

            s.tabletitle.Location = new Point(f_half - s_half, y_title);
        }

        /// <summary>
        /// Despite the name, returns true only if at least one row's type converts to SELL. It
        /// stops at the first such row and returns false for an empty grid.
        /// </summary>
        public bool Data_Not_Empty()
        {
            foreach (DataGridViewRow row in s.data.Rows)
            {
                Const.TYPE type = Getting.ConversionType(row.Cells["type"]);

                if (type == Const.TYPE.SELL)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Shows the "factor" column only while some row is a split or a reverse; with no such
        /// rows, or no rows at all, it is hidden.
        /// </summary>
        public void Column_Factor_Show_Hide(DataGridView data)
        {
            bool toStay = false;

            foreach (DataGridViewRow row in data.Rows)
            {
                DataGridViewCell cell = row.Cells["type"];

                // Rows whose type cell has no value are skipped, not treated as a match.
                if (cell.Value != null)
                {
                    string type = cell.Value.ToString();

                    // Compares against the texts of both languages, so rows written before a
                    // language change are still recognized.
                    if (type == english.split || type == french.split || type == english.reverse || type == french.reverse)
                    {
                        toStay = true;
                        break;
                    }
                }
            }

            data.Columns["factor"].Visible = toStay;
        }

        /// <summary>
        /// Adds an empty row either at the current row (isInsert) or at the end, gives it the
        /// default type combo and selects its column 1. With hasCloseRow the append goes before the
        /// last row, so the closing row stays last.
        /// </summary>
        public void Row_Addition(DataGridView data, bool hasCloseRow, bool isInsert)
        {
            int index = 0;

            // With no current row the insert position falls back to 0.
            if (data.CurrentRow != null)
            {
                index = data.CurrentRow.Index;
            }

            if (isInsert)
            {
                // When the current row is the first one, the new row goes below it (index 1), so
                // row 0 keeps its place at the top. In an empty grid it goes at 0.
                if (index == 0 && data.Rows.Count > 0)
                {
                    data.Rows.Insert(++index, new DataGridViewRow());
                }
                else
                {
                    data.Rows.Insert(index, new DataGridViewRow());
                }
            }
            else
            {
                // Example: 5 rows with a closing row: insert at 4 and the closing row moves to 5.
                // Without one: ++index gives 5, a new last row.
                index = data.Rows.Count - 1;

                if (hasCloseRow)
                {
                    data.Rows.Insert(index, new DataGridViewRow());
                }
                else
                {
                    data.Rows.Insert(++index, new DataGridViewRow());
                }
            }

            // Rebuilds the "type" cell of the new row as a combo with the blank, buy, sell, split
            // and reverse entries.
            Combo_Type(data, index, Const.TYPE.DEFAULT);
            data.ClearSelection();
            data.Rows[index].Cells[1].Selected = true;
        }

        /// <summary>
        /// Builds only OPEN and CLOSING rows; any other type leaves the row unchanged. The text in
        /// the program language goes into column colindex, and then the row is colored and locked.
        /// </summary>
        public void Row_Construction(DataGridView data, int rowindex, int colindex, Const.TYPE type)
        {
            string text_en = string.Empty;
            string text_fr = string.Empty;
            bool isBuilt = false;

            if (type == Const.TYPE.CLOSING)
            {
                text_en = english.fermeture;
                text_fr = french.fermeture;
                isBuilt = true;
                // Combo_Type runs before the text is written, because it swaps in a new "type"
                // cell with no value.
                Combo_Type(data, rowindex, Const.TYPE.CLOSING);
            }

            if (type == Const.TYPE.OPEN)
            {
                text_en = english.ouverture;
                text_fr = french.ouverture;
                isBuilt = true;
                Combo_Type(data, rowindex, Const.TYPE.OPEN);
                // The OPEN row is dated January 1 of the tax year, e.g. taxyear 2023 gives
                // "01-01-2023".
                data.Rows[rowindex].Cells["date"].Value = "01-01-" + f.pref.taxyear.ToString();
            }

            if (isBuilt)
            {
                if (f.pref.program_langue == "F")
                {
                    data.Rows[rowindex].Cells[colindex].Value = text_fr;
                }
                else
                {
                    data.Rows[rowindex].Cells[colindex].Value = text_en;
                }

                Row_Formatting(data, rowindex, colindex);
            }
        }

        public void Row_Formatting(DataGridView data, int rowindex, int colindex)
        {
            // Acts only when column 2 is the one given, and reads that cell's type. The type then
            // chooses which columns stay editable and which colors are used.
            if (colindex == 2 && data.Rows[rowindex].Cells[colindex] != null)
            {
                Const.TYPE type = Getting.ConversionType(data.Rows[rowindex].Cells[colindex]);

                switch (type)
                {
                    case Const.TYPE.OPEN:
                        // OPEN: columns 1 to 4 are editable on blue, the rest are read-only dark
                        // blue, all with white text.
                        List<int> c1 = new List<int> { 1, 2, 3, 4 };
                        Row_Coloration(data, rowindex, c1, Color.Blue, Color.DarkBlue, Color.White);
                        break;

                    case Const.TYPE.BUY:
                        List<int> c2 = new List<int> { 1, 2, 3, 4 };
                        Row_Coloration(data, rowindex, c2, Color.White, Color.LightGray, Color.Black);
                        break;

                    case Const.TYPE.SELL:
                        // SELL keeps columns 1, 2, 3, 8 and 10 editable; every other column
                        // becomes read-only light gray.
                        List<int> c3 = new List<int> { 1, 2, 3, 8, 10 };
                        Row_Coloration(data, rowindex, c3, Color.White, Color.LightGray, Color.Black);
                        break;

                    case Const.TYPE.SPLIT:
                        List<int> c4 = new List<int> { 1, 2, 7 };
                        Row_Coloration(data, rowindex, c4, Color.White, Color.LightGray, Color.Black);
                        break;

                    case Const.TYPE.REVERSE:
                        List<int> c5 = new List<int> { 1, 2, 7 };
                        Row_Coloration(data, rowindex, c5, Color.White, Color.LightGray, Color.Black);
                        break;

                    case Const.TYPE.BALANCE:
                        // An empty list makes every cell of BALANCE, TOTAL and CLOSING rows
                        // read-only dark green.
                        List<int> c6 = new List<int>();
                        Row_Coloration(data, rowindex, c6, Color.DarkGreen, Color.DarkGreen, Color.White);
                        break;

                    case Const.TYPE.TOTAL:
                        List<int> c7 = new List<int>();
                        Row_Coloration(data, rowindex, c7, Color.DarkGreen, Color.DarkGreen, Color.White);
                        break;

                    case Const.TYPE.CLOSING:
                        List<int> c8 = new List<int>();
                        Row_Coloration(data, rowindex, c8, Color.DarkGreen, Color.DarkGreen, Color.White);
                        Tax_Tip(data.Rows[rowindex]);
                        break;

                    // Other types, such as a blank type, keep their current colors and ReadOnly
                    // flags.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Columns listed in write become editable with bgColorWrite; all others become read-only
        /// with bgColorReadonly. Both branches set ReadOnly, so a row whose type changes loses the
        /// locks of its old type.
        /// </summary>
        private void Row_Coloration(
            DataGridView data,
            int index,
            List<int> write,
            Color bgColorWrite,
            Color bgColorReadonly,
            Color fgColor)
        {
            DataGridViewRow row = data.Rows[index];

            for (int i = 0; i < row.Cells.Count; i++)
            {
                // FindIndex returns -1 when column i is not in the editable list.
                int j = write.FindIndex(x => x == i);

                if (j == -1)
                {
                    row.Cells[i].Style.BackColor = bgColorReadonly;
                    row.Cells[i].Style.ForeColor = fgColor;
                    row.Cells[i].ReadOnly = true;
                }
                else
                {
                    row.Cells[i].ReadOnly = false;
                    row.Cells[i].Style.BackColor = bgColorWrite;
                    row.Cells[i].Style.ForeColor = fgColor;
                }
            }
        }

        /// <summary>
        /// Removes the current row, which must exist, since CurrentRow is read without a null
        /// check. Row 0 is never removed. Removing the last row while hasCloseRow is set clears the
        /// caller's flag through ref.
        /// </summary>
        public void Row_Removed(DataGridView data, ref bool hasCloseRow)
        {
            int index = data.CurrentRow.Index;

            if (index > 0)
            {
                if (hasCloseRow && index == data.Rows.Count - 1)
                {
                    hasCloseRow = false;
                }

                data.Rows.RemoveAt(index);
            }
        }

        /// <summary>
        /// Moves the row at rowindex to where its date belongs among rows from startindex up to the
        /// closing row. An empty date sends it just before the first other undated row, or to the
        /// end of the range.
        /// </summary>
        public void Sort_Date(
            DataGridView data,
            int startindex,
            int rowindex,
            int colindex,
            string format,
            bool hasCloseRow)
        {
            DataGridViewCell current = data.Rows[rowindex].Cells[colindex];

            // With a closing row, the last row is left out of the range, so nothing is placed
            // after it.
            int count = hasCloseRow ? data.Rows.Count - 1 : data.Rows.Count;

            if (current.Value == null || current.Value.ToString() == string.Empty)
            {
                int target = -1;

                // Looks for the first other row in range whose date is empty; the row being moved
                // is skipped.
                for (int i = startindex; i < count; i++)
                {
                    if (i != rowindex)
                    {
                        DataGridViewCell previous = data.Rows[i].Cells[colindex];

                        if (previous.Value == null || previous.Value.ToString() == string.Empty)
                        {
                            target = i;
                            break;
                        }
                    }
                }

                DataGridViewRow currentrow = data.Rows[rowindex];

                if (target < 0)
                {
                    // No other undated row: the row goes to the last slot of the range, e.g. 6
                    // rows with a closing row gives count 5 and target 4, just above the closing
                    // row.
                    target = count - 1;
                    data.Rows.RemoveAt(rowindex);
                    data.Rows.Insert(target, currentrow);
                    return;
                }
                else
                {
                    // With target at rowindex + 1 the row already sits just before the undated block,
                    // so nothing moves.
                    if (target > rowindex + 1)
                    {
                        // Example: rowindex 2, first undated row at 5. After RemoveAt(2) that row
                        // sits at 4, so inserting at 4 places the moved row just before it.
                        target -= 1;
                        data.Rows.RemoveAt(rowindex);
                        data.Rows.Insert(target, currentrow);
                        return;
                    }
                }
            }
            else
            {
                int index = -1;
                // Dates must match format exactly; ParseExact throws on text that does not, here
                // and for every dated row scanned below.
                DateTime currentdate = DateTime.ParseExact(
                    current.Value.ToString(), format, CultureInfo.InvariantCulture);

                for (int i = startindex; i < count; i++)
                {
                    DataGridViewCell newdate = data.Rows[i].Cells[colindex];

                    if (newdate.Value != null)
                    {
                        if (newdate.Value.ToString() != string.Empty)
                        {
                            DateTime date = DateTime.ParseExact(
                                newdate.Value.ToString(), format, CultureInfo.InvariantCulture);

                            // Equal or earlier dates move the slot past that row, so the edited
                            // row lands after rows with the same date. The edited row compares
                            // equal to itself and is passed over too.
                            if (DateTime.Compare(currentdate, date) >= 0)
                            {
                                index = i + 1;
                                continue;
                            }
                            else
                            {
                                index = i;
                                break;
                            }
                        }
                        else
                        {
                            // The first empty date ends the search, so the row stays above the
                            // undated block.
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

                if (index > -1)
                {
                    // Slots past rowindex shift up by one once the row is removed. Example: dates
                    // Jan, May (edited, row 1), Mar, Apr: the loop ends with index 4, which
                    // becomes 3, and the row lands last.
                    index = index < rowindex ? index : index - 1;

                    DataGridViewRow row = data.Rows[rowindex];
                    data.Rows.RemoveAt(rowindex);
                    data.Rows.Insert(index, row);
                }
            }
        }

        private void Combo_Type(DataGridView data, int rowindex, Const.TYPE type)
        {
            // The drop-down button is drawn only on the current cell; other rows show plain text.
            DataGridViewComboBoxCell combo = new DataGridViewComboBoxCell
            {
                DisplayStyleForCurrentCellOnly = true,
                FlatStyle = FlatStyle.Flat,
                DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton
            };

            switch (type)
            {
                // OPEN and CLOSING combos hold only their own text, so the user cannot change
                // those rows' type.
                case Const.TYPE.OPEN:
                    // English only when the language is "E"; any other value gives the French
                    // text.
                    combo.Items.Add(f.pref.program_langue == "E" ? english.ouverture : french.ouverture);
                    break;

                case Const.TYPE.CLOSING:
                    combo.Items.Add(f.pref.program_langue == "E" ? english.fermeture : french.fermeture);
                    break;

                default:
                    // The leading empty item lets a new row show no type until one is chosen.
                    combo.Items.Add(string.Empty);
                    combo.Items.Add(f.pref.program_langue == "E" ? english.achat : french.achat);
                    combo.Items.Add(f.pref.program_langue == "E" ? english.vente : french.vente);
                    combo.Items.Add(f.pref.program_langue == "E" ? english.split : french.split);
                    combo.Items.Add(f.pref.program_langue == "E" ? english.reverse : french.reverse);
                    break;
            }

            // The assignment drops the old cell with its value and style, so callers set the value
            // after this.
            data.Rows[rowindex].Cells["type"] = combo;
            // Mono's setter inserts the new cell before the old one instead of replacing it.
            if (data.Rows[rowindex].Cells.Count > data.ColumnCount) { data.Rows[rowindex].Cells.RemoveAt(data.Columns["type"].Index + 1); }
        }

        /// <summary>
        /// Rebuilds the type combo of every row in the current language and writes that language's
        /// text for the type found. OPEN and CLOSING rows are also colored again.
        /// </summary>
        public void Refresh_Combo(DataGridView data)
        {
            for (int i = 0; i < data.Rows.Count; i++)
            {
                DataGridViewRow row = data.Rows[i];
                DataGridViewCell cell = row.Cells["type"];

                // The type is read from the old cell before Combo_Type replaces it, since the new
                // cell has no value.
                Const.TYPE type = Getting.ConversionType(cell);

                Combo_Type(data, i, type);

                switch (type)
                {
                    case Const.TYPE.OPEN:
                        // Goes through row.Cells["type"] again, because cell still refers to the
                        // replaced cell.
                        row.Cells["type"].Value = f.pref.program_langue == "F" ? french.ouverture : english.ouverture;
                        Row_Formatting(data, i, 2);
                        break;

                    case Const.TYPE.CLOSING:
                        row.Cells["type"].Value = f.pref.program_langue == "F" ? french.fermeture : english.fermeture;
                        Row_Formatting(data, i, 2);
                        // Tax_Tip has already run inside Row_Formatting for CLOSING, so this sets
                        // the same tooltips a second time.
                        Tax_Tip(row);
                        break;

                    case Const.TYPE.BUY:
                        row.Cells["type"].Value = f.pref.program_langue == "F" ? french.achat : english.achat;
                        break;

                    case Const.TYPE.SELL:
                        row.Cells["type"].Value = f.pref.program_langue == "F" ? french.vente : english.vente;
                        break;

                    case Const.TYPE.SPLIT:
                        row.Cells["type"].Value = f.pref.program_langue == "F" ? french.split : english.split;
                        break;

                    case Const.TYPE.REVERSE:
                        row.Cells["type"].Value = f.pref.program_langue == "F" ? french.reverse : english.reverse;
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the text of a user type in the current language; any other type, or an exception
        /// while writing, leaves the cell empty.
        /// </summary>
        public void Refresh_Type(DataGridViewCell cell, Const.TYPE type)
        {
            try
            {
                string lg = f.pref.program_langue;

                switch (type)
                {
                    case Const.TYPE.BUY:
                        cell.Value = lg == "F" ? french.achat : english.achat;
                        break;

                    case Const.TYPE.SELL:
                        cell.Value = lg == "F" ? french.vente : english.vente;
                        break;

                    case Const.TYPE.SPLIT:
                        cell.Value = lg == "F" ? french.split : english.split;
                        break;

                    case Const.TYPE.REVERSE:
                        cell.Value = lg == "F" ? french.reverse : english.reverse;
                        break;

                    default:
                        cell.Value = string.Empty;
                        break;
                }
            }
            catch (Exception)
            {
                cell.Value = string.Empty;
            }
        }

        /// <summary>
        /// Sets one tooltip per cell by column index, from f_tip when the language is "F",
        /// otherwise from e_tip. Each tip array needs at least as many entries as the row has
        /// cells.
        /// </summary>
        private void Tax_Tip(DataGridViewRow row)
        {
            for (int i = 0; i < row.Cells.Count; i++)
            {
                if (f.pref.program_langue == "F")
                {
                    row.Cells[i].ToolTipText = langue.f_tip[i];
                }
                else
                {
                    row.Cells[i].ToolTipText = langue.e_tip[i];
                }
            }
        }

        /// <summary>
        /// Fills the last grid row from table row i, writing only cells that are not read-only. The
        /// row's type must therefore already be formatted, or locked cells would take values too.
        /// The new-row placeholder is left alone.
        /// </summary>
        public void ImportInfoFromDataTable(DataGridView data, DataTable table, int i)
        {
            int n = data.Rows.Count - 1;

            if (!data.Rows[n].IsNewRow)
            {
                if (!data.Rows[n].Cells["date"].ReadOnly)
                {
                    data.Rows[n].Cells["date"].Value = Getting.StringFromDataTable(table, i, "date", "date1");
                }

                if (!data.Rows[n].Cells["share"].ReadOnly)
                {
                    double x = Getting.DoubleFromString(Getting.StringFromDataTable(table, i, "shares", "share"));
                    // A share count that converts to 0 leaves the cell empty; others use four
                    // decimals in the current culture, e.g. 12.5 shows as "12.5000".
                    data.Rows[n].Cells["share"].Value = x != 0 ? x.ToString("N4") : string.Empty;
                }

                if (!data.Rows[n].Cells["cost"].ReadOnly)
                {
                    double x = Getting.DoubleFromString(Getting.StringFromDataTable(table, i, "cost", string.Empty));
                    // Cost and total follow the same rule with two decimals.
                    data.Rows[n].Cells["cost"].Value = x != 0 ? x.ToString("N2") : string.Empty;
                }

                if (!data.Rows[n].Cells["total"].ReadOnly)
                {
                    double x = Getting.DoubleFromString(Getting.StringFromDataTable(table, i, "total", string.Empty));
                    data.Rows[n].Cells["total"].Value = x != 0 ? x.ToString("N2") : string.Empty;
                }

                if (!data.Rows[n].Cells["average"].ReadOnly)
                {
                    data.Rows[n].Cells["average"].Value = Getting.StringFromDataTable(table, i, "average", string.Empty);
                }

                if (!data.Rows[n].Cells["factor"].ReadOnly)
                {
                    data.Rows[n].Cells["factor"].Value = Getting.StringFromDataTable(table, i, "factor", string.Empty);
                }

                if (!data.Rows[n].Cells["proceed"].ReadOnly)
                {
                    data.Rows[n].Cells["proceed"].Value = Getting.StringFromDataTable(table, i, "proceed", string.Empty);
                }

                if (!data.Rows[n].Cells["acb"].ReadOnly)
                {
                    data.Rows[n].Cells["acb"].Value = Getting.StringFromDataTable(table, i, "acb", string.Empty);
                }

                if (!data.Rows[n].Cells["expense"].ReadOnly)
                {
                    data.Rows[n].Cells["expense"].Value = Getting.StringFromDataTable(table, i, "expenses", "expense");
                }

                if (!data.Rows[n].Cells["gain"].ReadOnly)
                {
                    data.Rows[n].Cells["gain"].Value = Getting.StringFromDataTable(table, i, "gainloss", "gain");
                }
            }
        }

        /// <summary>
        /// Returns January 1 of the year of the earliest date cell in the grid, or an empty string
        /// when no cell parses.
        /// </summary>
        public string GetOlderDateFromGrid(DataGridView data)
        {
            DateTime older_date = DateTime.MaxValue;
            bool found = false;

            for (int i = 0; i < data.Rows.Count; i++)
            {
                DataGridViewCell cell = data.Rows[i].Cells["date"];
                if (cell == null || cell.Value == null)
                    continue;

                string cellValue = cell.Value.ToString();
                DateTime parsedDate;

                // TryParse uses the current culture, so which texts count as dates depends on the
                // machine's settings.
                if (DateTime.TryParse(cellValue, out parsedDate))
                {
                    if (parsedDate < older_date)
                    {
                        older_date = parsedDate;
                        found = true;
                    }
                }
            }

            if (!found)
                return string.Empty;

            // Example: an earliest date in March 2021 gives "01-01-2021".
            return "01-01-" + older_date.Year.ToString();
        }

        /// <summary>
        /// Returns the earliest date in the grid as dd-MM-yyyy, each value first passed through
        /// Getting.DD_MM_YYYY with the tax year. With no usable date it returns January 1 of the
        /// tax year.
        /// </summary>
        public string GetOpenDateOlder(DataGridView data)
        {
            DateTime open_date_older = DateTime.MaxValue;
            bool found = false;

            for (int i = 0; i < data.Rows.Count; i++)
            {
                // A date cell with a null value or an empty string is skipped.
                if (!string.IsNullOrEmpty(Convert.ToString(data.Rows[i].Cells["date"].Value)))
                {
                    string date = Getting.DD_MM_YYYY(data.Rows[i].Cells["date"].Value.ToString(), f.pref.taxyear);

                    if (date != string.Empty)
                    {
                        DateTime parsedDate;
                        // Only results in the exact dd-MM-yyyy form are compared; anything else is
                        // skipped.
                        if (DateTime.TryParseExact(date, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate))
                        {
                            if (parsedDate < open_date_older)
                            {
                                open_date_older = parsedDate;
                                found = true;
                            }
                        }
                    }
                }
            }

            if (found)
            {
                // Example: "05-02-2023" and "20-01-2023" give "20-01-2023".
                return open_date_older.ToString("dd-MM-yyyy");
            }
            else
            {
                return "01-01-" + f.pref.taxyear.ToString();
            }
        }

        /// <summary>
        /// Does the same work on a DataTable's "date" column, with the tax year passed in rather
        /// than read from f.pref.
        /// </summary>
        public string GetOpenDateOlder(DataTable table, int taxyear)
        {
            DateTime open_date_older = DateTime.MaxValue;
            bool found = false;

            for (int i = 0; i < table.Rows.Count; i++)
            {
                object cellValueObj = table.Rows[i]["date"];
                // A DBNull value converts to an empty string and is skipped like null.
                if (cellValueObj != null && !string.IsNullOrEmpty(cellValueObj.ToString()))
                {
                    string date = Getting.DD_MM_YYYY(cellValueObj.ToString(), taxyear);

                    if (!string.IsNullOrEmpty(date))
                    {
                        DateTime parsedDate;
                        if (DateTime.TryParseExact(date, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate))
                        {
                            if (parsedDate < open_date_older)
                            {
                                open_date_older = parsedDate;
                                found = true;
                            }
                        }
                    }
                }
            }

            if (found)
            {
                return open_date_older.ToString("dd-MM-yyyy");
            }
            else
            {
                return "01-01-" + taxyear.ToString();
            }
        }

        /// <summary>
        /// Reorders the table in place: the OPEN row goes first and is given a date if it has none,
        /// and the other rows are sorted. Rows keep their DataRow objects; values are copied
        /// between them.
        /// </summary>
        public void EnsureOpenFirstAndOrderByDate(System.Data.DataTable table)
        {
            if (table.Rows.Count == 0)
                return;

            // Find the opening row
            int openRowIndex = GetOpenIndex(table);

            // Index 0 means the OPEN row is already first, and -1 means there is none; neither
            // moves anything.
            if (openRowIndex > 0)
            {
                // Move the opening row to position 0
                var openValues = table.Rows[openRowIndex].ItemArray;
                // The values are taken from ItemArray before the row is removed and are copied
                // into a new row at 0.
                table.Rows.RemoveAt(openRowIndex);
                table.Rows.InsertAt(table.NewRow(), 0);
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    table.Rows[0][i] = openValues[i];
                }
            }

            // After that, ensure the date is correct
            if (table.Rows[0]["date"] == null || string.IsNullOrWhiteSpace(table.Rows[0]["date"].ToString()))
            {
                // Fills an empty or blank date in row 0 with January 1 of the tax year, whether or
                // not row 0 is an OPEN row.
                table.Rows[0]["date"] = "01-01-" + f.pref.taxyear.ToString();
            }

            // Now sort the rest by date
            List<DataRow> others = new List<DataRow>();

            // Row 0 is left out, so the OPEN row stays on top.
            for (int i = 1; i < table.Rows.Count; i++)
            {
                others.Add(table.Rows[i]);
            }

            // Column 1 is read as the date, in the dd-MM-yyyy the grid writes. The rows go in three
            // groups, as the grid keeps them: the dated rows by date, then the rows whose date is
            // empty or does not parse, then the closing row. Rows with equal dates, and the undated
            // rows among themselves, keep their saved order.
            others.Sort((a, b) =>
            {
                DateTime dateA = Getting.Get_Date(a[1].ToString());
                DateTime dateB = Getting.Get_Date(b[1].ToString());
                int groupA = 0;
                int groupB = 0;

                // A closing row goes last whatever its date.
                if (Getting.ConversionType(a["type"].ToString()) == Const.TYPE.CLOSING)
                {
                    groupA = 2;
                }
                else if (dateA == DateTime.MinValue)
                {
                    groupA = 1;
                }

                if (Getting.ConversionType(b["type"].ToString()) == Const.TYPE.CLOSING)
                {
                    groupB = 2;
                }
                else if (dateB == DateTime.MinValue)
                {
                    groupB = 1;
                }

                if (groupA != groupB)
                {
                    return groupA.CompareTo(groupB);
                }
                else if (dateA != dateB)
                {
                    return dateA.CompareTo(dateB);
                }
                else
                {
                    // The last tie-break uses the rows' table positions, which gives the sort a
                    // set result even though List.Sort does not keep order for equal items.
                    return table.Rows.IndexOf(a).CompareTo(table.Rows.IndexOf(b));
                }
            });

            // The values are copied out first, because the write below overwrites the same DataRow
            // objects that others still holds.
            List<object[]> sorted = others.ConvertAll(r => r.ItemArray);

            // Write sorted values back
            for (int i = 1; i < table.Rows.Count; i++)
            {
                for (int j = 0; j < table.Columns.Count; j++)
                {
                    table.Rows[i][j] = sorted[i - 1][j];
                }
            }
        }

        /// <summary>
        /// Returns the index of the first row whose type converts to OPEN, or -1 if there is none,
        /// including for an empty table.
        /// </summary>
        public int GetOpenIndex(DataTable table)
        {
            int index = -1;

            for (int i = 0; i < table.Rows.Count; i++)
            {
                object cellValueObj = table.Rows[i]["type"];
                if (cellValueObj != null)
                {
                    if (Getting.ConversionType(cellValueObj.ToString()) == Const.TYPE.OPEN)
                    {
                        index = i;
                        break;
                    }
                }
            }

            return index;
        }
    }
}

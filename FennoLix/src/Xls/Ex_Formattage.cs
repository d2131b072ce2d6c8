/*
 * Writes a DataGridView's rows into an Excel worksheet through Office interop and styles them as a
 * table. The order is a merged title row, then a header row that also sets each column's number
 * format and width, then data rows, then a footer. Each Set_Lines variant resets and advances the
 * shared firsrow and lastrow fields, and Set_Opening and Set_Footer read them afterwards, so the
 * footer must follow the lines call for the same table. Per-row formulas and totals go to
 * Ex_Formules by table id, and row tests (total, empty, opening) go to Ex_Fonctions. Sheet rows
 * and columns are 1-based; grid indexes are 0-based.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FennoLix.Forms;
using FennoLix.Utiles;
using Microsoft.Office.Interop.Excel;

namespace FennoLix.Xls {
    internal class Ex_Formattage {
        /// <summary>
        /// First sheet row of the current table body, set by each Set_Lines variant and passed to
        /// the total formulas in Set_Footer.
        /// </summary>
        private int firsrow;
        /// <summary>
        /// Starts at the body's first row and is incremented once per row that gets formulas and a
        /// border, so after a lines call it points just past the last counted row, where Set_Footer
        /// writes.
        /// </summary>
        private int lastrow;
        private readonly Ex_Fonctions fct;
        /// <summary>
        /// Supplies the language values passed to IsRowOpen in Set_Lines_T2.
        /// </summary>
        private readonly MainForm f;

        public Ex_Formattage(MainForm mainform)
        {
            fct = new Ex_Fonctions();
            f = mainform;
        }
        /// <summary>
        /// Renames the sheet, then merges one row from column A to the column letter for the grid's
        /// column count, so the title spans exactly as many columns as the table.
        /// </summary>
        internal void Set_Title(Worksheet ws, DataGridView data, int rowindex, string table_title, string ws_name, bool isBorder)
        {
            ws.Name = ws_name;
            var range1 = ws.Range["A" + rowindex + ":" + Getting.CharFromExcelColumn(data.ColumnCount) + rowindex];
            range1.Merge();
            range1.Cells.Font.Size = 14;
            range1.Cells.Value = table_title;
            range1.Cells.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            range1.Cells.VerticalAlignment = XlVAlign.xlVAlignCenter;
            range1.Cells.Interior.Color = XlRgbColor.rgbDarkBlue;
            range1.Cells.Font.Color = XlRgbColor.rgbWhite;
            if (isBorder)
            {
                range1.Borders.LineStyle = XlLineStyle.xlContinuous;
                range1.Borders.Color = XlRgbColor.rgbWhite;
            }
        }
        /// <summary>
        /// Number formats are applied to whole columns here, before any data is written, so values
        /// written later by the lines methods take these formats.
        /// </summary>
        internal void Set_Header(Worksheet ws, DataGridView data, int rowindex, bool isBorder)
        {
            var range = ws.Range["A" + rowindex + ":" + Getting.CharFromExcelColumn(data.ColumnCount) + rowindex];
            range.Cells.WrapText = true;
            range.Cells.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            range.Cells.VerticalAlignment = XlVAlign.xlVAlignCenter;
            range.Cells.Interior.Color = XlRgbColor.rgbDarkBlue;
            range.Cells.Font.Color = XlRgbColor.rgbWhite;
            for (var j = 1; j < data.ColumnCount + 1; j++)
            {
                // The width lookup uses the trimmed header as it is in the grid, before the date
                // label is rewritten on the next line.
                var header = data.Columns[j - 1].HeaderText.Trim();
                // A "dd-mm-yyyy" label becomes "mm/dd/yyyy" to match the MM/dd/yyyy format
                // Set_NumberFormat gives such columns.
                ws.Cells[rowindex, j] = data.Columns[j - 1].HeaderText.Trim().Replace("dd-mm-yyyy", "mm/dd/yyyy");
                Set_NumberFormat(ws, j, data.Columns[j - 1]);
                Set_Column_Width(ws, j, rowindex, header);
            }
            if (isBorder)
            {
                range.Borders.LineStyle = XlLineStyle.xlContinuous;
                range.Borders.Color = XlRgbColor.rgbWhite;
            }
        }
        /// <summary>
        /// In empty mode preflines blank rows are formatted; otherwise one sheet row per grid row.
        /// Example: rowindex 4 with 10 grid rows gives k = 4 to 13.
        /// </summary>
        internal void Set_Lines(Worksheet ws, DataGridView data, int rowindex, int table_id, bool isEmpty, string[] type1, string[] type2, int preflines, bool isBorder)
        {
            int startfrom = rowindex;
            int max_range = isEmpty ? preflines + startfrom : data.Rows.Count + startfrom;
            firsrow = startfrom;
            lastrow = startfrom;
            // These flags live outside the loop, so once set they stay set for all later rows; a
            // row is only counted after a total row has been seen if no empty row has been seen
            // too.
            var isLastEmpty = false;
            var isLastTotal = false;
            for (var k = startfrom; k < max_range; k++)
            {
                if (!isEmpty)
                {
                    int myindex = k - startfrom;
                    if (myindex < data.Rows.Count)
                    {
                        var myrow = data.Rows[myindex];
                        if (!fct.IsRowTotal(table_id, myrow))
                        {
                            if (!fct.IsRowEmpty(myrow, table_id))
                            {
                                for (var j = 1; j < myrow.Cells.Count + 1; j++)
                                {
                                    var mycell = myrow.Cells[j - 1];
                                    // Column 2 is written only when its cell has a value, so an
                                    // empty date leaves the sheet cell blank rather than writing a
                                    // null.
                                    if (j == 2)
                                    {
                                        if (!Validations.IsCellEmpty(mycell))
                                        {
                                            // Table 3's dates go month first into its MM/dd/yyyy column.
                                            ws.Cells[k, j] = table_id == 3 ? Getting.Convert_Month_Day_Year_FromCell(mycell) : myrow.Cells[j - 1].Value;
                                        }
                                    }
                                    else
                                    {
                                        // Other columns are copied as raw cell values, empty ones
                                        // included.
                                        ws.Cells[k, j] = myrow.Cells[j - 1].Value;
                                    }
                                }
                            }
                            else { isLastEmpty = true; }
                        }
                        else { isLastTotal = true; }
                    }
                }
                // Skipped rows get no formulas or border and do not advance lastrow, so the footer
                // lands directly after the last counted row.
                if (!isLastTotal || (isLastTotal && !isLastEmpty))
                {
                    Set_Calcs(ws, table_id, k, type1, type2);
                    Set_Border(ws, k, data.Columns.Count, isBorder);
                    lastrow++;
                }
            }
        }
        /// <summary>
        /// Unlike Set_Lines, the flags are declared inside the loop and reset for every row, and a
        /// row sets at most one of them, so the check at the bottom passes for each row and lastrow
        /// advances once per row.
        /// </summary>
        internal void Set_Lines_T2(Worksheet ws, DataGridView data, int rowindex, int table_id, bool isEmpty, string[] type1, string[] type2, int preflines, bool isBorder)
        {
            int startfrom = rowindex;
            int max_range = isEmpty ? preflines + startfrom : data.Rows.Count + startfrom;
            firsrow = startfrom;
            lastrow = startfrom;
            for (var k = startfrom; k < max_range; k++)
            {
                int myindex = k - startfrom;
                var isLastEmpty = false;
                var isLastTotal = false;
                var isOpening = false;
                if (!isEmpty)
                {
                    // No bounds check is made here; in non-empty mode max_range equals the grid's
                    // row count, so myindex stays in range.
                    var myrow = data.Rows[myindex];
                    if (!fct.IsRowTotal(table_id, myrow))
                    {
                        if (!fct.IsRowEmpty(myrow, table_id))
                        {
                            for (var j = 1; j < myrow.Cells.Count + 1; j++)
                            {
                                // The second grid column (index 1) is always converted to
                                // month-day-year, regardless of whether it is empty.
                                if (j - 1 == 1) { ws.Cells[k, j] = Getting.Convert_Month_Day_Year_FromCell(myrow.Cells[j - 1]); }
                                else { ws.Cells[k, j] = myrow.Cells[j - 1].Value; }
                            }
                            // Opening rows are recognised by comparing against both the French and
                            // English language values from the main form.
                            isOpening = fct.IsRowOpen(table_id, myrow, f.language.french, f.language.english);
                        }
                        else { isLastEmpty = true; }
                    }
                    else { isLastTotal = true; }
                }
                // In empty mode the first blank row is styled as an opening row so the template
                // still shows where the opening goes.
                if (isOpening || (isEmpty && myindex == 0))
                {
                    // lastrow has not been incremented yet for this row, so it equals k and the
                    // current row is the one styled.
                    Set_Opening(ws, data);
                }
                if (!isLastTotal || (isLastTotal && !isLastEmpty))
                {
                    // Opening rows get type1 and all other rows type2, passed as the single type
                    // array that Calcs_T2 takes.
                    Set_Calcs(ws, table_id, k, isOpening ? type1 : type2, null);
                    Set_Border(ws, k, data.Columns.Count, isBorder);
                    lastrow++;
                }
            }
        }
        /// <summary>
        /// Every row in range gets formulas, a border and a lastrow increment, since table 4 has no
        /// total-row handling here.
        /// </summary>
        internal void Set_Lines_T4(Worksheet ws, DataGridView data, int rowindex, int table_id, bool isEmpty, int preflines, bool isBorder)
        {
            int startfrom = rowindex;
            int max_range = isEmpty ? preflines + startfrom : data.Rows.Count + startfrom;
            firsrow = startfrom;
            lastrow = startfrom;
            for (var k = startfrom; k < max_range; k++)
            {
                if (!isEmpty)
                {
                    int myindex = k - startfrom;
                    if (myindex < data.Rows.Count)
                    {
                        var myrow = data.Rows[myindex];
                        if (!fct.IsRowEmpty(myrow, table_id))
                        {
                            for (var j = 1; j < myrow.Cells.Count + 1; j++)
                            {
                                var mycell = myrow.Cells[j - 1];
                                // Empty cells are skipped for every column, and only the third
                                // column is converted to month-day-year.
                                if (!Validations.IsCellEmpty(mycell))
                                {
                                    if (j == 3) { ws.Cells[k, j] = Getting.Convert_Month_Day_Year_FromCell(myrow.Cells[j - 1]); }
                                    else { ws.Cells[k, j] = mycell.Value; }
                                }
                            }
                        }
                    }
                }
                Set_Calcs(ws, table_id, k, null, null);
                Set_Border(ws, k, data.Columns.Count, isBorder);
                lastrow++;
            }
        }
        /// <summary>
        /// Colours the row at lastrow blue with white text; callers rely on lastrow already
        /// pointing at the row being written.
        /// </summary>
        internal void Set_Opening(Worksheet ws, DataGridView data)
        {
            var range1 = ws.Range["A" + lastrow + ":" + Getting.CharFromExcelColumn(data.ColumnCount) + lastrow];
            range1.Cells.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            range1.Cells.VerticalAlignment = XlVAlign.xlVAlignCenter;
            range1.Cells.Interior.Color = XlRgbColor.rgbBlue;
            range1.Cells.Font.Color = XlRgbColor.rgbWhite;
        }
        /// <summary>
        /// Only tables 1 to 3 get a footer; any other id leaves the sheet unchanged. It reads the
        /// grid's last row as the source totals row, so the grid needs at least one row.
        /// </summary>
        internal void Set_Footer(Worksheet ws, DataGridView data, int table_id, string[] types)
        {
            if (table_id == 1 || table_id == 2 || table_id == 3)
            {
                var range1 = ws.Range["A" + lastrow + ":" + Getting.CharFromExcelColumn(data.ColumnCount) + lastrow];
                range1.Cells.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                range1.Cells.VerticalAlignment = XlVAlign.xlVAlignCenter;
                range1.Cells.Interior.Color = XlRgbColor.rgbDarkGreen;
                range1.Cells.Font.Color = XlRgbColor.rgbWhite;
                DataGridViewRow sourceRow = data.Rows[data.Rows.Count - 1];
                // Tables 1 and 3 get a "Total" label in column 2 and the last row's third cell
                // text in column 3, both set to text format "@" so Excel keeps them as typed.
                if (table_id == 1 || table_id == 3)
                {
                    ws.Cells[lastrow, 2].Value = "Total";
                    ws.Cells[lastrow, 2].NumberFormat = "@";
                    ws.Cells[lastrow, 3].Value = Getting.StringFromCell(sourceRow.Cells[2]);
                    ws.Cells[lastrow, 3].NumberFormat = "@";
                }
                else if (table_id == 2)
                {
                    // Table 2 copies the whole last grid row into the footer row.
                    for (var j = 1; j < sourceRow.Cells.Count + 1; j++)
                    {
                        ws.Cells[lastrow, j] = sourceRow.Cells[j - 1].Value;
                    }
                }
                // The total formulas receive firsrow to lastrow, the body range recorded by the
                // preceding lines call.
                switch (table_id)
                {
                    case 1:
                        new Ex_Formules().Total_T1(ws, firsrow, lastrow);
                        break;
                    case 2:
                        new Ex_Formules().Total_T2(ws, firsrow, lastrow, types);
                        break;
                    case 3:
                        new Ex_Formules().Total_T3(ws, firsrow, lastrow);
                        break;
                }
            }
        }
        /// <summary>
        /// Adds each column's tooltip as a cell comment on the given row; a failure for one column
        /// is ignored and the loop moves on to the next.
        /// </summary>
        internal void Set_Comment(Worksheet ws, DataGridView data, int rowindex)
        {
            for (var j = 1; j < data.Columns.Count + 1; j++)
            {
                try
                {
                    var range1 = Getting.CharFromExcelColumn(j) + rowindex;
                    ws.Range[range1].AddComment(data.Columns[j - 1].ToolTipText);
                }
                catch (Exception){
                    // ignored
                }
            }
        }
        /// <summary>
        /// Selects the given row on the active sheet, not necessarily ws, and freezing then keeps
        /// the rows above it visible; with index 4, rows 1 to 3 stay fixed.
        /// </summary>
        internal void Set_Freeze(Worksheet ws, int index)
        {
            ws.Application.ActiveSheet.Rows[index].Select();
            ws.Application.ActiveWindow.FreezePanes = true;
        }
        internal void Set_Selection(Worksheet ws, string location)
        {
            // The sheet is selected first because Excel only allows selecting a range on the
            // active sheet.
            ws.Select();
            ws.Range[location].Select();
        }
        /// <summary>
        /// Widths are keyed on the column's Name, not its header text, and any name not listed gets
        /// 30.
        /// </summary>
        internal void Set_Width_S04(Worksheet ws, DataGridView data)
        {
            for (var j = 0; j < data.Columns.Count; j++)
            {
                var myindex = j + 1;
                switch (data.Columns[j].Name)
                {
                    case "number":
                        ws.Columns[myindex].ColumnWidth = 10;
                        break;
                    case "date":
                        ws.Columns[myindex].ColumnWidth = 20;
                        break;
                    case "client":
                        ws.Columns[myindex].ColumnWidth = 20;
                        break;
                    case "retailer":
                        ws.Columns[myindex].ColumnWidth = 40;
                        break;
                    case "description":
                        ws.Columns[myindex].ColumnWidth = 40;
                        break;
                    case "jur":
                        ws.Columns[myindex].ColumnWidth = 20;
                        break;
                    case "cost":
                        ws.Columns[myindex].ColumnWidth = 15;
                        break;
                    case "total":
                        ws.Columns[myindex].ColumnWidth = 15;
                        break;
                    default:
                        ws.Columns[myindex].ColumnWidth = 30;
                        break;
                }
            }
        }

        private void Set_Border(Worksheet ws, int rowindex, int col_nbr, bool isBorder)
        {
            if (isBorder)
            {
                // Borders here are black, converted through ColorTranslator to the OLE colour
                // value Excel expects, while the title and header use white borders.
                var range1 = ws.Range["A" + rowindex + ":" + Getting.CharFromExcelColumn(col_nbr) + rowindex];
                range1.Borders.LineStyle = XlLineStyle.xlContinuous;
                range1.Borders.Color = ColorTranslator.ToOle(Color.Black);
            }
        }
        /// <summary>
        /// Table ids other than 1 to 4 add no formulas; type_2 is only used by table 3.
        /// </summary>
        private void Set_Calcs(Worksheet ws, int table_id, int rowindex, string[] type_1, string[] type_2)
        {
            switch (table_id)
            {
                case 1:
                    new Ex_Formules().Calcs_T1(ws, rowindex);
                    break;
                case 2:
                    new Ex_Formules().Calcs_T2(ws, rowindex, type_1);
                    break;
                case 3:
                    new Ex_Formules().Calcs_T3(ws, rowindex, type_1, type_2);
                    break;
                case 4:
                    new Ex_Formules().Calcs_T4(ws, rowindex);
                    break;
            }
        }
        private void Set_Column_Width(Worksheet ws, int colindex, int rowindex, string info)
        {
            // Headers are matched lower-cased and trimmed, so "Description " still gets width 30;
            // anything unlisted gets 12.
            switch (info.ToLower().Trim())
            {
                case "#":
                    ws.Cells[rowindex, colindex].EntireColumn.ColumnWidth = 6;
                    break;
                case "description":
                    ws.Cells[rowindex, colindex].EntireColumn.ColumnWidth = 30;
                    break;
                case "type":
                    ws.Cells[rowindex, colindex].EntireColumn.ColumnWidth = 18;
                    break;
                default:
                    ws.Cells[rowindex, colindex].EntireColumn.ColumnWidth = 12;
                    break;
            }
            // Centres the whole column, so data written below the header is centred too.
            ws.Columns[colindex].HorizontalAlignment = XlHAlign.xlHAlignCenter;
        }
        private void Set_NumberFormat(Worksheet ws, int colindex, DataGridViewColumn column)
        {
            // Maps the grid's .NET format string to an Excel number format, ignoring case. Both
            // day-month forms become dd/MM, and both full dates become month first MM/dd/yyyy,
            // consistent with the header label change and the month-day-year conversions.
            switch (column.DefaultCellStyle.Format.ToLower())
            {
                case "n0":
                    ws.Columns[colindex].NumberFormat = "0";
                    break;
                case "n2":
                    ws.Columns[colindex].NumberFormat = "0.00";
                    break;
                case "n4":
                    ws.Columns[colindex].NumberFormat = "0.0000";
                    break;
                case "dd-mm":
                    ws.Columns[colindex].NumberFormat = "dd/MM";
                    break;
                case "dd/mm":
                    ws.Columns[colindex].NumberFormat = "dd/MM";
                    break;
                case "dd-mm-yyyy":
                    ws.Columns[colindex].EntireColumn.NumberFormat = "MM/dd/yyyy";
                    break;
                case "dd/mm/yyyy":
                    ws.Columns[colindex].EntireColumn.NumberFormat = "MM/dd/yyyy";
                    break;
                default:
                    // An empty or unrecognised format makes the whole column text, so values in it
                    // are stored as entered.
                    ws.Columns[colindex].NumberFormat = "@";
                    break;
            }
        }
    }
}

/*
 * Turns Excel worksheet cells into display strings and classifies grid and sheet rows for three
 * table kinds, identified by table id 1, 2 or 3. GetColumnsUsed and GetRowsUsed find how far a
 * sheet's content reaches. GetLineInformation then reads one row cell by cell through
 * GetCellValue, which picks the string form from the cell's number format. GetNumberFormatValue
 * goes the other way, from a grid column's format to an Excel number format. Each format it
 * returns is one GetCellValue recognises, or "@". The IsRow methods keep no state between calls
 * and apply per-table rules to spot opening, total and empty rows.
 */
using FennoLix.Utiles;
using System;
using System.Reflection;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using FennoLix.Languages;

namespace FennoLix.Xls
{
    class Ex_Fonctions
    {
        /// <summary>
        /// Takes the column before the row, unlike Cells[row, col]. A null cell gives an empty
        /// string whatever its format. The format comparisons are exact and case-sensitive, so
        /// "DD/MM" falls through to the plain ToString branch.
        /// </summary>
        internal string GetCellValue(Excel.Worksheet ws, int col, int row)
        {
            string value = ws.Cells[row, col].NumberFormat;
            if (ws.Cells[row, col].Value != null)
            {
                if(value == "0")
                {
                    // Value is dynamic, so ToString("N0") is called on the runtime type. A double
                    // 1234.5 gives a grouped, unrounded-looking "1,235" under an English culture.
                    return ws.Cells[row, col].Value.ToString("N0");
                }
                else if(value == "dd/mm" || value == "dd-mm")
                {
                    return Getting.Get_DDMM(ws.Cells[row, col].Value.ToString());
                }
                else if(value == "dd/mm/yyyy" || value == "dd-mm-yyyy")
                {
                    return Getting.Day_Mont_Year_From_Excel(ws.Cells[row, col].Value.ToString());
                }
                else if (value == "dd/MM/yyyy" || value == "dd-MM-yyyy")
                {
                    return Getting.Day_Mont_Year_From_Excel(ws.Cells[row, col].Value.ToString());
                }
                else if (value == "mm/dd/yyyy" && ws.Cells[row, col].Value is DateTime date)
                {
                    // The format the save-as and patterns give date columns; read month first.
                    return date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (value == "0.00")
                {
                    return ws.Cells[row, col].Value.ToString("N2");
                }
                else if (value == "0.0000")
                {
                    return ws.Cells[row, col].Value.ToString("N4");
                }
                else 
                {
                    return ws.Cells[row, col].Value.ToString();
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Format is lowercased first, so a grid format "N2" or "dd/MM/yyyy" matches the lowercase
        /// cases below.
        /// </summary>
        internal string GetNumberFormatValue(DataGridViewColumn col)
        {
            var nf = "";

            switch(col.DefaultCellStyle.Format.ToLower())
            {
                case "n0":
                    nf = "0";
                    break;

                case "n2":
                    nf = "0.00";
                    break;

                case "n4":
                    nf = "0.0000";
                    break;

                case "dd-mm":
                    // Both date separators map to the slash form, which is the form GetCellValue
                    // checks for first.
                    nf = "dd/mm";
                    break;

                case "dd/mm":
                    nf = "dd/mm";
                    break;

                case "dd-mm-yyyy":
                    nf = "dd/mm/yyyy";
                    break;

                case "dd/mm/yyyy":
                    nf = "dd/mm/yyyy";
                    break;

                default:
                    // "@" is Excel's text format. It covers an empty format or any format not
                    // listed, and GetCellValue reads such cells through its plain ToString branch.
                    nf = "@";
                    break;
            }

            return nf;
        }

        internal int GetColumnsUsed(Excel.Worksheet ws)
        {
            
            // Searching "*" backwards by columns from the first cell wraps round to the last
            // column holding anything. On a blank sheet Find returns null, which reads as zero.
            Excel.Range last = ws.Cells.Find("*", Missing.Value, Missing.Value, Missing.Value, Excel.XlSearchOrder.xlByColumns, Excel.XlSearchDirection.xlPrevious, false, Missing.Value, Missing.Value);
            // Column is 1-based, so the result also counts the columns from A up to the last
            // filled one, blanks included.
            return last == null ? 0 : last.Column;
        }

        internal int GetRowsUsed(Excel.Worksheet ws)
        {
            // Same search by rows gives the last used row. A blank sheet reads as zero too.
            Excel.Range last = ws.Cells.Find("*", Missing.Value, Missing.Value, Missing.Value, Excel.XlSearchOrder.xlByRows, Excel.XlSearchDirection.xlPrevious, false, Missing.Value, Missing.Value);
            return last == null ? 0 : last.Row;
        }

        internal string[] GetLineInformation(Excel.Worksheet ws, int col, int row)
        {
            // The array has one slot per column read; col = 0 gives an empty array.
            string[] values = new string[col];

            for(int i = 1; i < col + 1; i++)
            {
                // Sheet columns start at 1 and array slots at 0. With col = 3, columns 1, 2 and 3
                // fill slots 0, 1 and 2.
                values[i - 1] = GetCellValue(ws, i, row);
            }

            return values;
        }

        internal bool IsRowOpen(int table_id, DataGridViewRow row, French fr, English en)
        {
            // Only table 2 has opening rows; any other id returns false.
            if(table_id == 2)
            {
                // The trimmed "type" cell must equal the French or English opening text exactly,
                // with case kept.
                if (Getting.StringFromCell(row.Cells["type"]).Trim() == fr.ouverture)
                {
                    return true;
                }
                else if (Getting.StringFromCell(row.Cells["type"]).Trim() == en.ouverture)
                {
                    return true;
                }
            }
            

            return false;
        }

        internal bool IsRowTotal(int table_id, DataGridViewRow row)
        {
            // Tables 1 and 3 mark totals in the second grid cell, compared trimmed and lowercased.
            if(table_id == 1 || table_id == 3)
            {
                if (Getting.StringFromCell(row.Cells[1]).ToLower().Trim() == "total")
                {
                    return true;
                }
            }

            if (table_id == 2)
            {
                // Table 2 has no "total" row; its closing row, in French or English, plays that
                // part.
                if(Getting.StringFromCell(row.Cells[2]).ToLower().Trim() == "fermeture" || Getting.StringFromCell(row.Cells[2]).ToLower().Trim() == "closing")
                {
                    return true;
                }
            }

            // Table 3 also accepts "total" in the fourth cell, so either position marks the row.
            if(table_id == 3)
            {
                if(Getting.StringFromCell(row.Cells[3]).ToLower().Trim() == "total")
                {
                    return true;
                }
            }

            return false;
        }

        internal bool IsRowEmpty(DataGridViewRow row, int table_id)
        {
            // Table 2 rows are never treated as empty.
            if(table_id == 2)
            {
                return false;
            }

            for (int i = 0; i < row.Cells.Count; i++)
            {
                DataGridViewCell c = row.Cells[i];

                // Read-only cells are skipped. A cell holding an empty string still counts as
                // filled because only null is tested. A row with no cells returns true.
                if(c.ReadOnly == false && c.Value != null)
                {
                    return false;
                }
            }

            return true;
        }

        internal bool IsRowEmpty(Excel.Worksheet ws, int table_id, int row, int col)
        {
            // For table 1 the result is true only when column B reads "total", ignoring case and
            // spaces. Every other row gives false.
            if(table_id == 1)
            {
                if(ws.Cells[row, 2].Value != null)
                {
                    if(ws.Cells[row,2].Value.ToString().Trim().ToLower() == "total")
                    {
                        return true;
                    }
                }
                return false;
            }

            if(table_id == 2)
            {
                return false;
            }

            if(table_id == 3)
            {

                // The first non-null cell among columns 2 to 9, below col, decides the result.
                // With col = 5, columns 2 to 4 are checked. If column 2 is null and column 3 holds
                // "Total ", the result is true; any other text in column 3 gives false.
                for (int i = 1; i < col; i++)
                {
                    if (i == 2 || i == 3 || i == 4 || i == 5 || i == 6 || i == 7 || i == 8 || i == 9)
                    {
                        if (ws.Cells[row, i].Value != null)
                        {
                            if (ws.Cells[row, i].Value.ToString().Trim().ToLower() == "total")
                            {
                                return true;
                            }
                            return false;
                        }
                    }
                   
                }

                // When no checked column holds a value, or col is 2 or less, the row counts as
                // empty.
                return true;
            }

            return false;
        }
    }
}

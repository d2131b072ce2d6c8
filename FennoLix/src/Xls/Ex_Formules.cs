/*
 * Writes Excel formulas, row numbers and drop-down lists into the rows of four worksheet tables
 * through the Excel interop API. Each table has a per-row method that is called with the row being
 * filled. Tables 1 and 3 also have a totals method, whose end row holds SUM formulas over the rows
 * above it back to the start row. The drop-downs for tables 2 and 3 go through one private helper
 * that builds an in-cell list validation from a string array. Cells are addressed by 1-based row
 * and column, so column 7 is G.
 */
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;

namespace FennoLix.Xls
{
    internal class Ex_Formules
    {
        #region Public Formules

        #region Table 1

        /// <summary>
        /// Fills the computed cells of one table-1 row; for row 5, G5 gets =PRODUCT(E5:F5) and N5
        /// gets E5 minus H5 minus K5.
        /// </summary>
        internal void Calcs_T1(Worksheet ws, int rowindex)
        {
            string proc_ca = string.Format("PRODUCT(E{0}:F{0})", rowindex);
            string sell_ca = string.Format("PRODUCT(H{0}:I{0})", rowindex);
            string exp_ca = string.Format("PRODUCT(K{0}:L{0})", rowindex);
            string gain_us = string.Format("SUM(E{0}-H{0}-K{0})", rowindex);
            string gain_ca = string.Format("SUM(G{0}-J{0}-M{0})", rowindex);

            // Numbers the row from its sheet position, so row 3 shows 1.
            ws.Cells[rowindex, 1].Formula = "=(ROW()-2)";
            ws.Cells[rowindex, 7].Formula = "=" + proc_ca;
            ws.Cells[rowindex, 10].Formula = "=" + sell_ca;
            ws.Cells[rowindex, 13].Formula = "=" + exp_ca;
            ws.Cells[rowindex, 14].Formula = "=" + gain_us;
            ws.Cells[rowindex, 15].Formula = "=" + gain_ca;
        }

        /// <summary>
        /// endrowindex is the totals row itself; with start 3 and end 10, G10 gets =SUM(G3:G9).
        /// </summary>
        internal void Total_T1(Worksheet ws, int startrowindex, int endrowindex)
        {
            string total_proc_ca = string.Format("G{0}:G{1}", startrowindex, endrowindex - 1);
            string total_sell_ca = string.Format("J{0}:J{1}", startrowindex, endrowindex - 1);
            string total_exp_ca = string.Format("M{0}:M{1}", startrowindex, endrowindex - 1);
            string total_gain_us = string.Format("N{0}:N{1}", startrowindex, endrowindex - 1);
            string total_gain_ca = string.Format("O{0}:O{1}", startrowindex, endrowindex - 1);

            // Assigning a string that starts with = to the cell makes Excel treat it as a formula.
            ws.Cells[endrowindex, 7] = "=SUM(" + total_proc_ca + ")";
            ws.Cells[endrowindex, 10] = "=SUM(" + total_sell_ca + ")";
            ws.Cells[endrowindex, 13] = "=SUM(" + total_exp_ca + ")";
            ws.Cells[endrowindex, 14] = "=SUM(" + total_gain_us + ")";
            ws.Cells[endrowindex, 15] = "=SUM(" + total_gain_ca + ")";
        }

        #endregion Table 1

        #region Table 2

        internal void Calcs_T2(Worksheet ws, int rowindex, string[] types)
        {
            Set_Combobox(ws, rowindex, 3, types);
            ws.Cells[rowindex, 1].Formula = "=(ROW()-2)";
        }

        /// <summary>
        /// Sets the totals row's column C drop-down and preselects the first type; column B gets
        /// text format "@" so entries there stay text.
        /// </summary>
        internal void Total_T2(Worksheet ws, int startindex, int endindex, string[] types)
        {
            Set_Combobox(ws, endindex, 3, types);
            ws.Cells[endindex, 3] = types[0];
            ws.Cells[endindex, 2].NumberFormat = "@";
        }

        #endregion Table 2

        #region Table 3

        internal void Calcs_T3(Worksheet ws, int rowindex, string[] types, string[] response)
        {
            string interest = string.Format("F{0}*H{0}/100*I{0}/IF(OR(J{0}=\"Yes\",J{0}=\"Oui\"), 366, 365)", rowindex);
            // Gain is G minus K minus F.
            string gains = string.Format("G{0}-K{0}-F{0}", rowindex);

            // The first type is left out of the list as an empty entry, on a copy, so the
            // caller's shared array keeps it.
            types = (string[])types.Clone();
            types[0] = System.String.Empty;
            Set_Combobox(ws, rowindex, 4, types);
            Set_Combobox(ws, rowindex, 10, response);

            ws.Cells[rowindex, 1].Formula = "=(ROW()-2)";
            ws.Cells[rowindex, 11].Formula = "=" + interest;
            ws.Cells[rowindex, 12].Formula = "=" + gains;
        }

        /// <summary>
        /// Uses the same end-row convention as Total_T1: start 3 and end 8 put =SUM(E3:E7) in E8.
        /// </summary>
        internal void Total_T3(Worksheet ws, int startrowindex, int endrowindex)
        {
            string total_facevalue = "E" + startrowindex.ToString() + ":" + "E" + (endrowindex - 1).ToString();
            string total_acb = "F" + startrowindex.ToString() + ":" + "F" + (endrowindex - 1).ToString();
            string total_proceed = "G" + startrowindex.ToString() + ":" + "G" + (endrowindex - 1).ToString();
            string total_interest = "K" + startrowindex.ToString() + ":" + "K" + (endrowindex - 1).ToString();
            string total_gains = "L" + startrowindex.ToString() + ":" + "L" + (endrowindex - 1).ToString();

            ws.Cells[endrowindex, 5] = "=SUM(" + total_facevalue + ")";
            ws.Cells[endrowindex, 6] = "=SUM(" + total_acb + ")";
            ws.Cells[endrowindex, 7] = "=SUM(" + total_proceed + ")";
            ws.Cells[endrowindex, 11] = "=SUM(" + total_interest + ")";
            ws.Cells[endrowindex, 12] = "=SUM(" + total_gains + ")";
        }

        #endregion Table 3

        #region Table 4

        internal void Calcs_T4(Worksheet ws, int rowindex)
        {
            ws.Cells[rowindex, 1].Formula = "=(ROW()-2)";
        }

        #endregion Table 4

        #endregion Public Formules

        #region Private Formules

        /// <summary>
        /// Replaces the cell's validation with a list drop-down; the list always begins with an
        /// empty entry, so types {"A","B"} become ",A,B".
        /// </summary>
        private void Set_Combobox(Worksheet ws, int row, int col, string[] type)
        {
            List<string> simple_type = new List<string>() { string.Empty };

            for (int i = 0; i < type.Length; i++)
            {
                simple_type.Add(type[i]);
            }

            string list = string.Join(",", simple_type.ToArray());

            Microsoft.Office.Interop.Excel.Range r = (Microsoft.Office.Interop.Excel.Range)ws.Cells[row, col];
            // Clears any earlier rule first so that the new list replaces it.
            r.Validation.Delete();
            // The information alert style still lets a value outside the list be entered after a
            // notice.
            r.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertInformation,
                Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, list, System.Type.Missing);

            r.Validation.IgnoreBlank = true;
            r.Validation.InCellDropdown = true;
        }

        #endregion Private Formules
    }
}

using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;

namespace FennoLix.Xls
{
    internal class Ex_Formules
    {
        #region Public Formules

        #region Json From Excel Weighted Average Cost Of Capital Capital Model & Capital Asset Pricing Method

        internal void Calcs_T1(Worksheet ws, int rowindex)
        {
            string MV_debt = string.Format("PRODUCT(E{0}:F{0})", rowindex);
            string Kd_pre = string.Format("PRODUCT(H{0}:I{0})", rowindex);
            string Tax_pre = string.Format("PRODUCT(K{0}:L{0})", rowindex);
            // Written as a SUM of one difference, so the result is E minus H minus K for this row
            // only.
            string Kd_after = string.Format("SUM(E{0}-H{0}-K{0})", rowindex);
            string Tax_after = string.Format("SUM(G{0}-J{0}-M{0})", rowindex);

            // Row 3 shows 1, because the numbering assumes two header rows above the data.
            ws.Cells[rowindex, 1].Formula = "=(ROW()-2)";
            ws.Cells[rowindex, 7].Formula = "=" + MV_debt;
            ws.Cells[rowindex, 10].Formula = "=" + Kd_pre;
            ws.Cells[rowindex, 13].Formula = "=" + Tax_pre;
            ws.Cells[rowindex, 14].Formula = "=" + Kd_after;
            ws.Cells[rowindex, 15].Formula = "=" + Tax_after;
        }

        internal void Total_T1(Worksheet ws, int startrowindex, int endrowindex)
        {
            // The total row is endrowindex and sums the rows above it, so it must be written after
            // every data row. With start 3 and end 10 the range is G3:G9.
            string Total_MV_Debt = string.Format("G{0}:G{1}", startrowindex, endrowindex - 1);
            string Total_Kd_pre = string.Format("J{0}:J{1}", startrowindex, endrowindex - 1);
            string Total_Tax_pre = string.Format("M{0}:M{1}", startrowindex, endrowindex - 1);
            string Total_Kd_after = string.Format("N{0}:N{1}", startrowindex, endrowindex - 1);
            string Total_Tax_after = string.Format("O{0}:O{1}", startrowindex, endrowindex - 1);

            ws.Cells[endrowindex, 7] = "=SUM(" + Total_MV_Debt + ")";
            ws.Cells[endrowindex, 10] = "=SUM(" + Total_Kd_pre + ")";
            ws.Cells[endrowindex, 13] = "=SUM(" + Total_Tax_pre + ")";
            ws.Cells[endrowindex, 14] = "=SUM(" + Total_Kd_after + ")";
            ws.Cells[endrowindex, 15] = "=SUM(" + Total_Tax_after + ")";
        }

        #endregion Json From Excel Weighted Average Cost Of Capital Capital Model & Capital Asset Pricing Method

        #region Json From Excel Other Debts Model

        internal void Calcs_T2(Worksheet ws, int rowindex, string[] types)
        {
            Set_Combobox(ws, rowindex, 3, types);
            ws.Cells[rowindex, 1].Formula = "=(ROW()-2)";
        }

        internal void Total_T2(Worksheet ws, int startindex, int endindex, string[] types)
        {
            Set_Combobox(ws, endindex, 3, types);
            // The type cell on the total row is preset to the first type.
            ws.Cells[endindex, 3] = types[0];
            // Column B on the total row is formatted as text so an entry there is not turned into
            // a number or a date.
            ws.Cells[endindex, 2].NumberFormat = "@";
        }

        #endregion Json From Excel Other Debts Model

        #region Json From Excel (Reserves / Equity) Model

        internal void Calcs_T3(Worksheet ws, int rowindex, string[] types, string[] response)
        {
            string up = string.Format("F{0}*H{0}/100*I{0}/IF(OR(J{0}=\"Yes\",J{0}=\"Oui\"), 366, 365)", rowindex);
            string pan = string.Format("G{0}-K{0}-F{0}", rowindex);

            // Overwrites the caller's first type with an empty string; the array is shared, so
            // later calls and Total_T2, which writes types[0], see the blank entry.
            types[0] = System.String.Empty;
            Set_Combobox(ws, rowindex, 4, types);
            Set_Combobox(ws, rowindex, 10, response);

            ws.Cells[rowindex, 1].Formula = "=(ROW()-2)";
            ws.Cells[rowindex, 11].Formula = "=" + up;
            ws.Cells[rowindex, 12].Formula = "=" + pan;
        }

        internal void Total_T3(Worksheet ws, int startrowindex, int endrowindex)
        {
            string s = "E" + startrowindex.ToString() + ":" + "E" + (endrowindex - 1).ToString();
            string s1 = "F" + startrowindex.ToString() + ":" + "F" + (endrowindex - 1).ToString();
            string s2 = "G" + startrowindex.ToString() + ":" + "G" + (endrowindex - 1).ToString();
            string s3 = "K" + startrowindex.ToString() + ":" + "K" + (endrowindex - 1).ToString();
            string s4 = "L" + startrowindex.ToString() + ":" + "L" + (endrowindex - 1).ToString();

            ws.Cells[endrowindex, 5] = "=SUM(" + s + ")";
            ws.Cells[endrowindex, 6] = "=SUM(" + s1 + ")";
            ws.Cells[endrowindex, 7] = "=SUM(" + s2 + ")";
            ws.Cells[endrowindex, 11] = "=SUM(" + s3 + ")";
            ws.Cells[endrowindex, 12] = "=SUM(" + s4 + ")";
        }

        #endregion Json From Excel (Reserves / Equity) Model

        #region Json From Excel Report Attachment

        internal void Calcs_T4(Worksheet ws, int rowindex)
        {
            ws.Cells[rowindex, 1].Formula = "=(ROW()-2)";
        }

        #endregion Json From Excel Report Attachment

        #endregion Public Formules

        #region Private Formules

        private void Set_Combobox(Worksheet ws, int row, int col, string[] type)
        {
            List<string> simple_type = new List<string>() { string.Empty };

            for (int i = 0; i < type.Length; i++)
            {
                simple_type.Add(type[i]);
            }

            // Items are joined with commas into one list source, so an item containing a comma
            // splits into two choices. The empty first item makes the list start with a blank,
            // e.g. {"A","B"} gives ",A,B".
            string list = string.Join(",", simple_type.ToArray());

            Microsoft.Office.Interop.Excel.Range r = (Microsoft.Office.Interop.Excel.Range)ws.Cells[row, col];
            // Any existing validation is deleted first because Add fails on a cell that already
            // has one, which matters when a row is filled again.
            r.Validation.Delete();
            // The information alert style only warns, so typed values outside the list are still
            // accepted.
            r.Validation.Add(Microsoft.Office.Interop.Excel.XlDVType.xlValidateList, Microsoft.Office.Interop.Excel.XlDVAlertStyle.xlValidAlertInformation,
                Microsoft.Office.Interop.Excel.XlFormatConditionOperator.xlBetween, list, System.Type.Missing);

            r.Validation.IgnoreBlank = true;
            r.Validation.InCellDropdown = true;
        }

        #endregion Private Formules
    }
}

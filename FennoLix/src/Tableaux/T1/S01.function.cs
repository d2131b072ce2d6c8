using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Windows.Forms;
using FennoLix.Forms;
using FennoLix.Utiles;
using FennoLix.Warnings;

namespace FennoLix.Tableaux.T1
{
    /// <summary>
    /// Functions for table S01
    /// </summary>
    public class S01_Fct
    {
        private readonly MainForm f;
        private readonly S01 s;
        private readonly S01_Calc calc;
        private bool isTotal;

        public S01_Fct(MainForm form1, S01 s01)
        {
            f = form1;
            s = s01;
            calc = new S01_Calc();
        }

        /// <summary>
        /// Check if the last row of the table is not empty
        /// </summary>
        /// <returns></returns>
        public bool Data_Not_Empty()
        {
            // Only four columns of the last row are checked, and an empty table would make the
            // index -1.
            DataGridViewRow row = s.data.Rows[s.data.Rows.Count - 1];
            if (Getting.StringFromCell(row.Cells["shares"]) != string.Empty) { return true; }
            if (Getting.StringFromCell(row.Cells["proc_ca"]) != string.Empty) { return true; }
            if (Getting.StringFromCell(row.Cells["sell_ca"]) != string.Empty) { return true; }
            if (Getting.StringFromCell(row.Cells["exp_ca"]) != string.Empty) { return true; }
            return false;
        }

        /// <summary>
        /// Repositionner le tableau au milieu d l'écran en cours
        /// </summary>
        public void Resizing()
        {
            //Repositionnement du tableau au milieu de l'écran quelque soit la résolution d'écran utilisée
            int x1 = f.Split.Panel2.Size.Width / 2;
            int x2 = s.tabletitle.Width / 2;
            int y = s.tabletitle.Location.Y;
            // This centers the title horizontally. For example, a panel 1000 wide and a title 400
            // wide give x = 500 - 200 = 300.
            s.tabletitle.Location = new Point((x1 - x2), y);
        }

        /// <summary>
        /// Reset value isTotal
        /// </summary>
        public void Reset_IsTotal()
        {
            isTotal = false;
        }

        /// <summary>
        /// Add the Total line
        /// </summary>
        public void Add_Total()
        {
            // The flag keeps a second total row from being added. Reset_IsTotal must be called
            // before a total can be added again.
            if (!isTotal)
            {
                s.data.Rows.Add(new DataGridViewRow());
                //Ajout de la ligne "TOTAL 
                SetRowReadonly(s.data.Rows[s.data.Rows.Count - 1], Color.DarkGreen, Color.White);
                s.data.Rows[s.data.Rows.Count - 1].Cells[1].Value = "Total";
                s.data.Rows[s.data.Rows.Count - 1].Cells[2].Value = f.pref.program_langue == "F" ? Const.T1_SUM_F : Const.T1_SUM_E;
                isTotal = true;
            }
        }

        /// <summary>
        /// Add new row before the active one (s.current_row),
        /// or as first row if the table is empty
        /// </summary>
        public void Add_Row()
        {
            int idx = 0;
            if (s.data.Rows.Count == 0)
            {
                s.data.Rows.Add(new DataGridViewRow());
            }
            else if (s.data.Rows.Count > 0)
            {
                idx = s.current_row;
                s.data.Rows.Insert(idx, new DataGridViewRow());
            }

            // These columns stay read-only and gray on every new row, starting with column 0,
            // which holds the line number.
            int[] exept = { 0, 6, 9, 12, 13, 14 };
            SetRowWrite(s.data.Rows[idx], exept, Color.LightGray, Color.White);
            Set_Linenumbers();
            s.Set_Focus();
        }

        /// <summary>
        /// Update Table
        /// </summary>
        /// <param name="liste"></param>
        public void Populate(List<string[]> liste)
        {
            isTotal = false;
            s.current_row = 0;
            s.copie.Reset();
            s.data.Rows.Clear();

            //Create lines
            for (int i1 = 0; i1 < liste.Count; i1++)
            {
                var fields = liste[i1].ToList();
                // A row is treated as a total row when any cell contains the whole word "total",
                // "sum" or "som" in any case, so such rows get no grid row of their own.
                if (fields.FindIndex(x => Regex.IsMatch(x, @"\b(total|sum|som)\b", RegexOptions.IgnoreCase)) == -1)
                {
                    // Each call inserts at s.current_row, which was just set to 0, so new rows go
                    // on top and the grid ends with exactly one row per non-total entry.
                    Add_Row();
                }
            }

            //Fill lines
            for (int i2 = 0; i2 < liste.Count; i2++)
            {
                var fields = liste[i2].ToList();
                // Filling stops at the first total-like entry, so entries after it are never
                // copied. Entry i2 maps to grid row i2, which holds only while total-like entries
                // come last.
                if (fields.FindIndex(x => Regex.IsMatch(x, @"\b(total|sum|som)\b", RegexOptions.IgnoreCase)) != -1) { break; }
                for (int j = 0; j < fields.Count; j++)
                {
                    // Cell j takes field j, so an entry must have no more fields than the grid has
                    // columns.
                    s.data.Rows[i2].Cells[j].Value = fields[j];
                }
            }

            // The total row is appended only after filling, so it stays at the bottom and is never
            // overwritten by imported values.
            if (!isTotal) { Add_Total(); }
            Set_Linenumbers();
            calc.S01(f, s.data);
            s.Language();
        }

        /// <summary>
        /// Remove active row (if exists)
        /// </summary>
        public void Rem_Row()
        {
            bool test = false;
            var type = Getting.ConversionType(s.data.Rows[s.current_row].Cells[1]);
            int c = s.data.Rows.Count;
            if (type != Const.TYPE.TOTAL)
            {
                test = Validations.IsRowEmpty(s.data.Rows[s.current_row], 0, -1);
                // With two rows or fewer (one data row plus the total), the row is cleared instead
                // of removed, so the table always keeps one editable row above the total.
                if (c > 2)
                {
                    s.data.Rows.RemoveAt(s.current_row);
                }
                else
                {
                    s.data.ClearSelection();
                    foreach (DataGridViewCell cell in s.data.Rows[s.current_row].Cells)
                    {
                        cell.Value = string.Empty;
                        cell.Selected = false;
                    }
                }
            }
            else
            {
                Avertissement.W10_CannotRemoveTotal(f.pref.program_langue);
            }
            Set_Linenumbers();
            s.Set_Focus();
            // Recalculation is skipped when the removed row was already empty, since totals cannot
            // change.
            if (!test) new S01_Calc().S01(f, s.data);
        }

        /// <summary>
        /// Renumbering lines [in first columns]
        /// </summary>
        public void Set_Linenumbers()
        {
            int t = 1;
            //Numerotation des lignes
            for (int j = 0; j < s.data.Rows.Count - 1; j++)
            {
                s.data.Rows[j].Cells[0].Value = t.ToString();
                t++;
            }
        }

        /// <summary>
        /// Set RO status and colors of all cells from row.
        /// </summary>
        /// <param name="row"></param>
        ///<param name="backcolor"></param>
        ///<param name="forecolor"></param>
        public void SetRowReadonly(DataGridViewRow row, Color backcolor, Color forecolor)
        {
            for (int i = 0; i < row.Cells.Count; i++)
            {
                row.Cells[i].ReadOnly = true;
                row.Cells[i].Style.BackColor = backcolor;
                row.Cells[i].Style.ForeColor = forecolor;
            }
        }

        /// <summary>
        /// Set RO status and colors specified cells from row.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="exept"></param>
        ///<param name="colreadonly"></param>
        ///<param name="colwrite"></param>
        public void SetRowWrite(DataGridViewRow row, int[] exept, Color colreadonly, Color colwrite)
        {
            // All cells are unlocked first and the exceptions are locked afterwards. Reversing the
            // order would leave the exceptions writable.
            for (int i = 0; i < row.Cells.Count; i++)
            {
                row.Cells[i].ReadOnly = false;
                row.Cells[i].Style.BackColor = colwrite;
            }
            foreach (var ex in exept)
            {
                row.Cells[ex].ReadOnly = true;
                row.Cells[ex].Style.BackColor = colreadonly;
            }
        }
    }
}

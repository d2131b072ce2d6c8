/*
 * Computes, for each day of the selected tax year, the total of the grid's dated expense amounts
 * that fall in the year-long window ending that day, then picks one window to show. Reset_Medical
 * builds one Medical window per calendar day. Calcul zeroes the windows, sorts the grid and adds
 * each dated row into every window that contains it. It then writes totals and colours back onto
 * the rows. The chosen window is either the one whose end date matches the date argument or, for
 * an empty argument, one tied to the largest federal total; amounts dated outside it are summed
 * into the out-of-window labels.
 */
using FennoLix.Forms;
using FennoLix.Utiles;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace FennoLix.Tableaux.T4
{
    public class S04_Calc
    {
        private readonly MainForm f;
        /// <summary>
        /// Table whose data grid, date combo and amount labels this class reads and writes.
        /// </summary>
        private readonly S04 s;
        /// <summary>
        /// One window per day of taxyear, in date order; rebuilt only when the tax year changes.
        /// </summary>
        public List<Medical> medical;
        /// <summary>
        /// Year the window list was last built for; it starts at 0, so the first Reset_Medical call
        /// builds the list.
        /// </summary>
        private int taxyear;
        /// <summary>
        /// Amounts dated before the chosen window's start (perime) or after its end (reporte),
        /// federal and provincial; zeroed by Reset and summed by Set_Amounts.
        /// </summary>
        private double perime_f = 0;
        private double perime_p = 0;
        private double reporte_f = 0;
        private double reporte_p = 0;
        /// <summary>
        /// Set to true at the end of each Calcul, whether or not a window was found.
        /// </summary>
        public bool isCalc = false;

        #region Couleur
        /// <summary>
        /// Row backgrounds used by Color_Out: red for rows before the chosen window, blue for rows
        /// after it, vert for rows inside it.
        /// </summary>
        public System.Drawing.Color red = System.Drawing.Color.FromArgb(255, 238, 238);
        public System.Drawing.Color blue = System.Drawing.Color.FromArgb(228, 236, 255);
        public System.Drawing.Color vert = System.Drawing.Color.FromArgb(181, 224, 187);
        #endregion

        public S04_Calc(MainForm mainform, S04 table)
        {
            f = mainform;
            s = table;
            medical = new List<Medical>();
        }

        /// <summary>
        /// Rebuilds the list only when the preferred tax year differs from taxyear, which gives 365
        /// or 366 windows (366 for a leap year). It always refreshes the date combo afterwards,
        /// because the combo lists one entry per window.
        /// </summary>
        public void Reset_Medical()
        {
            if (f.pref.taxyear != taxyear)
            {
                DateTime dt_1 = DateTime.ParseExact("01-01-" + f.pref.taxyear.ToString(), "dd-MM-yyyy", CultureInfo.InvariantCulture);
                DateTime dt_2 = DateTime.ParseExact("31-12-" + f.pref.taxyear.ToString(), "dd-MM-yyyy", CultureInfo.InvariantCulture);
                medical.Clear();
                // Both bounds are midnight dates, so 31 December is included.
                for (; dt_1 <= dt_2; dt_1 = dt_1.AddDays(1))
                {
                    medical.Add(new Medical(dt_1));
                }
                taxyear = f.pref.taxyear;
            }
            Set_Combo_Date();
        }

        /// <summary>
        /// date is a window end date in dd/MM/yyyy form as listed in cboDate, or empty to let the
        /// code choose. The steps run in this order because Read_Rows needs freshly zeroed windows
        /// and a date-sorted grid. With the rows sorted, each window's ind_fed ends on its latest
        /// row, which Show_Summation and the loop below use to decide where a total is shown.
        /// </summary>
        public void Calcul(string date)
        {
            Reset();
            s.Sorting(true, 2);
            Read_Rows();
            Show_Summation(s.data);

            Medical medical;
            if (date == string.Empty)
            {
                // Find_Fed_Index_Best_Optimisation returns a row index, not a window, so this
                // picks the first window in date order whose last federal row is that row. When no
                // window has a positive total the index is -1, which matches the first window that
                // received no federal row, if there is one.
                medical = this.medical.Find(x => x.ind_fed == Find_Fed_Index_Best_Optimisation());
            }
            else
            {
                medical = this.medical.Find(x => x.date_au == date);
            }

            if (medical != null)
            { 
                for (int i = 0; i < s.data.Rows.Count; i++)
                {
                    DataGridViewCell curdate = s.data.Rows[i].Cells["date"];
                    if (!FennoLix.Utiles.Validations.IsCellEmpty(curdate))
                    {
                        // Same display rule as Show_Summation: only the last row dated on a
                        // window's end day shows that window's totals.
                        int last = this.medical.FindLastIndex(x => x.au == FennoLix.Utiles.Getting.Get_Date(curdate));
                        if (last > -1)
                        {
                            if (this.medical[last].ind_fed == i)
                            {
                                s.data.Rows[i].Cells["total_fed"].Value = this.medical[last].tot_fed;
                                s.data.Rows[i].Cells["total_pro"].Value = this.medical[last].tot_pro;
                            }
                            else
                            {
                                s.data.Rows[i].Cells["total_fed"].Value = null;
                                s.data.Rows[i].Cells["total_pro"].Value = null;
                            }
                        }
                        else
                        {
                            s.data.Rows[i].Cells["total_fed"].Value = null;
                            s.data.Rows[i].Cells["total_pro"].Value = null;
                        }

                        double f_amount = FennoLix.Utiles.Getting.DoubleFromCell(s.data.Rows[i].Cells["fed_amount"]);
                        double q_amount = FennoLix.Utiles.Getting.DoubleFromCell(s.data.Rows[i].Cells["que_amount"]);
                        // The same chosen window serves for both the federal and the provincial
                        // bounds here.
                        Set_Amounts(medical, medical, FennoLix.Utiles.Getting.Get_Date(curdate), f_amount, q_amount);
                        Color_Out(s.data.Rows[i], FennoLix.Utiles.Getting.Get_Date(curdate), medical, medical);
                    }
                }

                // Only an automatic choice updates the combo selection; SelectedItem matches
                // because the combo items are the windows' date_au strings.
                if (date == string.Empty)
                {
                    s.cboDate.SelectedItem = medical.date_au;
                }

                s.lblAmountPerduFed.Text = perime_f.ToString("0.00");
                s.lblAmountProposeFed.Text = medical.tot_fed.ToString("0.00");
                s.lblAmountReportFed.Text = reporte_f.ToString("0.00");

                s.lblAmountPerduPro.Text = perime_p.ToString("0.00");
                s.lblAmountProposePro.Text = medical.tot_pro.ToString("0.00");
                s.lblAmountReportPro.Text = reporte_p.ToString("0.00");
            }
            isCalc = true;
        }

        /// <summary>
        /// Zeroes the out-of-window sums, makes sure the window list matches the tax year, then
        /// clears every window's totals and row indexes while keeping their dates.
        /// </summary>
        private void Reset()
        {
            perime_f = 0;
            perime_p = 0;
            reporte_f = 0;
            reporte_p = 0;
            Reset_Medical();
            foreach (Medical md in medical) md.Reset();
        }

        /// <summary>
        /// Collects each dated row's federal amount. The provincial amount is read only when
        /// GetJurisdiction gives a non-zero result; otherwise 0 is passed as the provincial cost.
        /// </summary>
        private void Read_Rows()
        {
            for (int i = 0; i < s.data.Rows.Count; i++)
            {
                DataGridViewCell curdate = s.data.Rows[i].Cells["date"];
                if (!FennoLix.Utiles.Validations.IsCellEmpty(curdate))
                {
                    DateTime date = FennoLix.Utiles.Getting.Get_Date(curdate);
                    double fed_cost = FennoLix.Utiles.Getting.DoubleFromCell(s.data.Rows[i].Cells["fed_amount"]);
                    double pro_cost = 0;
                    if (GetJurisdiction(s.cboProvince) > 0)
                    {
                        pro_cost = FennoLix.Utiles.Getting.DoubleFromCell(s.data.Rows[i].Cells["que_amount"]);
                    }
                    Create_Medical_Expenses(date, fed_cost, pro_cost, i);
                }
            }
        }

        /// <summary>
        /// Adds the row to every window whose inclusive range contains its date, so one expense
        /// counts in many overlapping windows. Negative amounts are skipped, while zero amounts are
        /// added and still update the row index. Because rows arrive in grid order, ind_fed and
        /// ind_pro end on the last contributing row. Example: a row dated 15 March of the tax year
        /// adds its amount to every window ending from 15 March through 31 December.
        /// </summary>
        private void Create_Medical_Expenses(DateTime curdate, double fed_cost, double pro_cost, int rowindex)
        {
            foreach (Medical med in medical)
            {
                if (curdate >= med.du && curdate <= med.au)
                {
                    if (fed_cost >= 0)
                    {
                        med.tot_fed += fed_cost;
                        med.ind_fed = rowindex;
                    }
                    if (pro_cost >= 0)
                    {
                        med.tot_pro += pro_cost;
                        med.ind_pro = rowindex;
                    }
                }
            }
        }

        /// <summary>
        /// Writes a window's totals on the row dated on that window's end day, but only if that row
        /// was the window's last contributing row. Other dated rows get their total cells cleared.
        /// With two rows both dated 31/12, only the lower one after sorting shows the totals.
        /// </summary>
        private void Show_Summation(DataGridView data)
        {
            for (int i = 0; i < data.Rows.Count; i++)
            {

                DataGridViewCell curdate = data.Rows[i].Cells["date"];
                if (!FennoLix.Utiles.Validations.IsCellEmpty(curdate))
                {
                    int last = medical.FindLastIndex(x => x.au == FennoLix.Utiles.Getting.Get_Date(curdate));
                    if (last > -1)
                    {
                        if (medical[last].ind_fed == i)
                        {
                            data.Rows[i].Cells["total_fed"].Value = medical[last].tot_fed;
                            data.Rows[i].Cells["total_pro"].Value = medical[last].tot_pro;
                        }
                        else
                        {
                            data.Rows[i].Cells["total_fed"].Value = null;
                            data.Rows[i].Cells["total_pro"].Value = null;
                        }
                    }
                    else
                    {
                        data.Rows[i].Cells["total_fed"].Value = null;
                        data.Rows[i].Cells["total_pro"].Value = null;
                    }
                }
            }
        }

        /// <summary>
        /// Example with a window from 01/01/2023 to 31/12/2023: a row dated 15/12/2022 adds its
        /// amounts to perime_f and perime_p, a row dated 10/01/2024 adds them to reporte_f and
        /// reporte_p, and a row inside the window adds them to neither.
        /// </summary>
        private void Set_Amounts(Medical fed, Medical pro, DateTime date, double f_amount, double q_amount)
        {
            if (date < fed.du) perime_f += f_amount;
            if (date < pro.du) perime_p += q_amount;
            if (date > fed.au) reporte_f += f_amount;
            if (date > pro.au) reporte_p += q_amount;
        }

        /// <summary>
        /// Returns the last contributing row index of the window with the largest positive federal
        /// total, or -1 when no total is positive. On a tie the earliest window wins because the
        /// comparison is strict.
        /// </summary>
        public int Find_Fed_Index_Best_Optimisation()
        {
            double max = 0;
            int index = -1;
            foreach (Medical md in medical)
            {
                if (md.tot_fed > max)
                {
                    max = md.tot_fed;
                    index = md.ind_fed;
                }
            }
            return index;
        }

        /// <summary>
        /// Provincial counterpart of the federal search, using tot_pro and ind_pro.
        /// </summary>
        public int Find_Pro_Index_Best_Optimisation()
        {
            double max = 0;
            int index = -1;
            foreach (Medical md in medical)
            {
                if (md.tot_pro > max)
                {
                    max = md.tot_pro;
                    index = md.ind_pro;
                }
            }
            return index;
        }

        /// <summary>
        /// The before-window test is checked first. When the same window is passed for both
        /// arguments, a row is red before du, blue after au and vert otherwise.
        /// </summary>
        private void Color_Out(DataGridViewRow row, DateTime date, Medical med_fed, Medical med_pro)
        {
            if (date < med_fed.du || date < med_pro.du) Coloration(row, red, System.Drawing.Color.Black);
            else if (date > med_fed.au || date > med_pro.au) Coloration(row, blue, System.Drawing.Color.Black);
            else Coloration(row, vert, System.Drawing.Color.Black);
        }

        private void Coloration(DataGridViewRow row, System.Drawing.Color backcolor, System.Drawing.Color forecolor)
        {
            row.DefaultCellStyle.BackColor = backcolor;
            row.DefaultCellStyle.ForeColor = forecolor;
        }

        /// <summary>
        /// Maps the selected combo text to a jurisdiction number by its leading letters; some
        /// numbers accept two prefixes. No selection, a null combo or an unmatched prefix gives 0,
        /// and Read_Rows only checks whether the result is above 0.
        /// </summary>
        public int GetJurisdiction(ComboBox jur)
        {
            int jurIndex = 0;

            if (jur != null && jur.SelectedIndex > -1)
            {
                string jurstr = jur.SelectedItem.ToString().Trim();
                if (jurstr.StartsWith("NL") || jurstr.StartsWith("TNL"))
                {
                    jurIndex = 2;
                }
                else if (jurstr.StartsWith("PE"))
                {
                    jurIndex = 3;
                }
                else if (jurstr.StartsWith("NS") || jurstr.StartsWith("NE"))
                {
                    jurIndex = 4;
                }
                else if (jurstr.StartsWith("NB"))
                {
                    jurIndex = 5;
                }
                else if (jurstr.StartsWith("QC"))
                {
                    jurIndex = 1;
                }
                else if (jurstr.StartsWith("ON"))
                {
                    jurIndex = 6;
                }
                else if (jurstr.StartsWith("SK"))
                {
                    jurIndex = 7;
                }
                else if (jurstr.StartsWith("MB"))
                {
                    jurIndex = 8;
                }
                else if (jurstr.StartsWith("AB"))
                {
                    jurIndex = 9;
                }
                else if (jurstr.StartsWith("BC") || jurstr.StartsWith("CB"))
                {
                    jurIndex = 10;
                }
                else if (jurstr.StartsWith("YT"))
                {
                    jurIndex = 11;
                }
                else if (jurstr.StartsWith("NT") || jurstr.StartsWith("TNO"))
                {
                    jurIndex = 12;
                }
                else if (jurstr.StartsWith("NU"))
                {
                    jurIndex = 18;
                }
            }

            return jurIndex;
        }

        /// <summary>
        /// Refills the date combo with an empty first entry followed by every window's end date. It
        /// then restores the previous selection index, clamped to the last entry; a previous index
        /// of -1 stays unselected.
        /// </summary>
        public void Set_Combo_Date()
        {
            List<string> dates = new List<string>();
            for (int i = 0; i < s.data.Rows.Count; i++)
            {
                if (!Validations.IsCellEmpty(s.data.Rows[i].Cells["date"]))
                {
                    dates.Add(s.data.Rows[i].Cells["date"].Value.ToString());
                }
            }

            int index = s.cboDate.SelectedIndex;
            s.cboDate.Items.Clear();
            s.cboDate.Items.Add(string.Empty);
            foreach (Medical md in medical) s.cboDate.Items.Add(md.date_au);
            s.cboDate.SelectedIndex = Math.Min(index, s.cboDate.Items.Count - 1);
        }
    }

    /// <summary>
    /// One year-long window whose bounds are both inclusive: du is one year before au, plus one
    /// day. Example: au 31/12/2023 gives du 01/01/2023, and au 29/02/2024 gives du 01/03/2023
    /// because AddYears moves 29 February to 28 February.
    /// </summary>
    public class Medical
    {
        public DateTime du;
        public DateTime au;
        public double tot_pro = 0;
        public double tot_fed = 0;
        /// <summary>
        /// Display forms of du and au in dd/MM/yyyy; date_au is what cboDate lists and what Calcul
        /// matches a chosen date against.
        /// </summary>
        public string date_du = string.Empty;
        public string date_au = string.Empty;
        /// <summary>
        /// Row index of the last grid row added to this window, or -1 when none was added.
        /// </summary>
        public int ind_fed = -1;
        public int ind_pro = -1;

        public Medical(DateTime date)
        {
            du = date.AddYears(-1).AddDays(1);
            au = date;
            date_du = Set_Date(date.AddYears(-1).AddDays(1));
            date_au = Set_Date(date);
        }

        private string Set_Date(DateTime d)
        {
            return d.Day.ToString("00") + "/" + d.Month.ToString("00") + "/" + d.Year.ToString();
        }

        /// <summary>
        /// Clears totals and row indexes but keeps the dates, so the window list can be reused for
        /// the same tax year.
        /// </summary>
        public void Reset()
        {
            tot_pro = 0;
            tot_fed = 0;
            ind_fed = -1;
            ind_pro = -1;
        }
    }
}

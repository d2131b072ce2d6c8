/*
 * Localizes and computes Table 1, a grid of share dispositions. S01_Langue writes English or
 * French texts into an S01 form's title, column headers, tooltips, copy and context menus and
 * buttons, and labels the summary row. Its Summary and Sommaire swap that label in lists of row
 * strings. S01_Calc walks every grid row but the last, converts proceeds, cost base and expenses
 * with their rates, writes the converted amounts and gains back into the row, and puts the totals
 * in the last row. Both classes rely on the grid's last row being the summary row and on a fixed
 * column order: shares in 3, proceeds in 4 to 6, cost base in 7 to 9, expenses in 10 to 12 and
 * gains in 13 and 14.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using FennoLix.Forms;
using FennoLix.Utiles;

namespace FennoLix.Tableaux.T1
{
    /// <summary>
    /// Sets the Table 1 titles, headers, tooltips and menu texts in each language. The header
    /// arrays must hold at least as many entries as the grid has columns.
    /// </summary>
    internal class S01_Langue
    {
        /// <summary>
        /// Index 0 of the Const text arrays is used here and index 1 in French. When shortcut is
        /// true, the context-menu items show their key combinations. The button labels are the same
        /// either way.
        /// </summary>
        public void English(S01 s, bool shortcut)
        {
            s.tabletitle.Text = "Table 1 - Disposition of shares, mutual funds, and other shares (Schedule 3)";
            s.copie.MenuItems[0].Text = Const.COPY[0];
            s.copie.MenuItems[1].Text = Const.PASTE[0];
            s.copie.MenuItems[2].Text = Const.DELETE[0];

            // Entry i labels column i, so the order must match the column layout that S01_Calc
            // reads and writes. Each money group is laid out as amount, rate, then converted
            // amount.
            string[] headers = new string[]
            {
                "#", "Date [dd/mm]", "Description", "# of shares", "Proceeds of dispositions",
                "Exchange rate", "Proceeds in $ CA", "Adjusted cost base", "Exchange rate",
                "Adjusted cost base in $ CA", "Expenses", "Exchange rate", "Expenses in $ CA",
                "Gain or loss", "Gain or loss in $ CA"
            };

            // These run parallel to headers, entry for entry, so both arrays must be changed
            // together.
            string[] headerstips = new string[]
            {
                "Line number",
                "The day and month the security was sold.",
                "Name of shares or others",
                "The number of shares sold.",
                "The amount received because of the sale.",
                "The exchange rate at the time of acquisition if it is a foreign security.",
                "This field will automatically be calculated based on the two previous sources of information provided (see above).",
                "Enter the adjusted cost base of the securities sold.",
                "The exchange rate at the time of selling the foreign security.",
                "This field will automatically be calculated based on the two previous sources of information provided (see above).",
                "Commission paid, or other expenses incurred in the sale of the securities.",
                "The exchange rate at the time of selling the foreign security for any commissions incurred.",
                "Total commissions or expenses incurred in the course of disposing the security in CAD using the aforementioned exchange rate (c).",
                "The gain or loss denominated in foreign currency or CAD.",
                "The gain or loss denominated in Canadian dollars only. The cumulative sum will be transposed to DT MAX."
            };

            // The bound is the grid's column count, not the array length, so extra array entries
            // are ignored.
            for (int i = 0; i < s.data.Columns.Count; i++)
            {
                s.data.Columns[i].HeaderText = headers[i];
                s.data.Columns[i].ToolTipText = headerstips[i];
            }

            // The last row is the summary row, and its description cell carries the summary label.
            s.data.Rows[s.data.Rows.Count - 1].Cells[2].Value = "As per summary";

            // Only the context-menu texts differ between the two branches.
            if (shortcut)
            {
                s.btnAdd.Text = "Add";
                s.btnDelete.Text = "Delete";
                s.cont.MenuItems[0].Text = "Insert a line (Ctrl + Shift + 1)";
                s.cont.MenuItems[1].Text = "Delete current line (Ctrl + D)";
            }
            else
            {
                s.btnAdd.Text = "Add";
                s.btnDelete.Text = "Delete";
                s.cont.MenuItems[0].Text = "Insert a line";
                s.cont.MenuItems[1].Text = "Delete current line";
            }

            // This label does not depend on shortcut, so it is set after the branch.
            s.btnRecalc.Text = "Recalculate";
        }

        /// <summary>
        /// Mirrors English with French texts, so any change to the column layout must be made in
        /// both methods.
        /// </summary>
        public void French(S01 s, bool shortcut)
        {
            s.tabletitle.Text = "Tableau 1 - Vente d'actions, de fonds mutuels et autres actions (Annexe 3)";
            s.copie.MenuItems[0].Text = Const.COPY[1];
            s.copie.MenuItems[1].Text = Const.PASTE[1];
            s.copie.MenuItems[2].Text = Const.DELETE[1];

            string[] headers = new string[]
            {
                "#", "Date [dd/mm]", "Description", "# d'actions", "Prix de vente",
                "Taux de change", "Produits en $ CA", "Prix d'achat", "Taux de change",
                "Prix de base rajusté en $ CA", "Dépenses", "Taux de change", "Dépenses en $ CA",
                "Gain ou perte", "Gain ou perte en $ CA"
            };

            string[] headerstips = new string[]
            {
                "Numéro de ligne",
                "Date de transaction, format (dd/mm)",
                "Nom des actions ou autres",
                "Nombre d'actions vendues",
                "Montant reçu lors de la vente",
                "Si autre que Canada, entrez le taux de change.",
                "Montant de la vente en devise canadienne",
                "Montant payé lors de l'acquisition",
                "Si autre que Canada, entrez le taux de change.",
                "Prix de base rajusté en devise canadienne",
                "Tous frais relatifs à la transaction",
                "Si autre que Canada, entrez le taux de change.",
                "Dépenses en devise canadienne",
                "Prix de vente - Prix d'achat - dépenses (en devise étrangère)",
                "Prix de vente - Prix d'achat - dépenses (en dollar canadien)"
            };

            for (int i = 0; i < s.data.Columns.Count; i++)
            {
                s.data.Columns[i].HeaderText = headers[i];
                s.data.Columns[i].ToolTipText = headerstips[i];
            }

            // This is the same summary cell that English fills. Summary and Sommaire switch this
            // label in row lists.
            s.data.Rows[s.data.Rows.Count - 1].Cells[2].Value = "Voir le sommaire";

            if (shortcut)
            {
                s.btnAdd.Text = "Ajouter";
                s.btnDelete.Text = "Supprimer";
                s.cont.MenuItems[0].Text = "Insérer une ligne (Ctrl + Shift + 1)";
                s.cont.MenuItems[1].Text = "Supprimer cette ligne (Ctrl + D)";
            }
            else
            {
                s.btnAdd.Text = "Ajouter";
                s.btnDelete.Text = "Supprimer";
                s.cont.MenuItems[0].Text = "Insérer une ligne";
                s.cont.MenuItems[1].Text = "Supprimer cette ligne";
            }

            s.btnRecalc.Text = "Recalculer";
        }

        /// <summary>
        /// Switches the summary label on the last row from French to English. Sommaire does the
        /// reverse. An empty list is left unchanged.
        /// </summary>
        public void Summary(List<string[]> list)
        {
            // The Count check comes first, so an empty list is never indexed at -1. Only the third
            // string of the last row is compared, and it must match the French constant exactly
            // before it is replaced.
            if (list.Count > 0 && list[list.Count - 1][2] == Const.T1_SUM_F)
            {
                list[list.Count - 1][2] = Const.T1_SUM_E;
            }
        }

        public void Sommaire(List<string[]> list)
        {
            // This is the mirror of Summary. An English label becomes French, and any other value
            // is left as it is.
            if (list.Count > 0 && list[list.Count - 1][2] == Const.T1_SUM_E)
            {
                list[list.Count - 1][2] = Const.T1_SUM_F;
            }
        }
    }

    /// <summary>
    /// Recomputes the derived cells of Table 1 and its summary row from the values entered in the
    /// grid.
    /// </summary>
    internal class S01_Calc
    {
        /// <summary>
        /// Every row except the last is computed and added up. The sums are written into the last
        /// row, the summary row, and a sum of zero is shown as an empty cell.
        /// </summary>
        internal void S01(MainForm f1, DataGridView data)
        {
            // The _us totals add amounts as entered, and the _ca totals add the converted amounts,
            // so the two sets can mix currencies.
            double share = 0.0;
            double pro_us = 0.0, pro_ca = 0.0;
            double acb_us = 0.0, acb_ca = 0.0;
            double exp_us = 0.0, exp_ca = 0.0;
            double tot_us = 0.0, tot_ca = 0.0;

            // The loop stops before the last row, so the summary row's own old totals are never
            // added back into themselves.
            for (int i = 0; i < data.Rows.Count - 1; i++)
            {
                // Passing the totals by ref lets one helper handle a row and update all nine
                // running sums in place.
                S01_Rowsumm(data.Rows[i],
                    ref share,
                    ref pro_us, ref pro_ca,
                    ref acb_us, ref acb_ca,
                    ref exp_us, ref exp_ca,
                    ref tot_us, ref tot_ca);
            }

            // The rate columns 5, 8 and 11 of the summary row are not written, because rates are
            // not summed.
            DataGridViewRow rowsumm = data.Rows[data.Rows.Count - 1];
            // Share totals keep four decimals, for example 12.5 gives 12.5000. Money keeps two, so
            // 1350 gives 1,350.00 with the separators of the current culture.
            rowsumm.Cells[3].Value = share == 0 ? null : share.ToString("N4");
            rowsumm.Cells[4].Value = pro_us == 0 ? null : pro_us.ToString("N2");
            rowsumm.Cells[6].Value = pro_ca == 0 ? null : pro_ca.ToString("N2");
            rowsumm.Cells[7].Value = acb_us == 0 ? null : acb_us.ToString("N2");
            rowsumm.Cells[9].Value = acb_ca == 0 ? null : acb_ca.ToString("N2");
            rowsumm.Cells[10].Value = exp_us == 0 ? null : exp_us.ToString("N2");
            rowsumm.Cells[12].Value = exp_ca == 0 ? null : exp_ca.ToString("N2");
            rowsumm.Cells[13].Value = tot_us == 0 ? null : tot_us.ToString("N2");
            rowsumm.Cells[14].Value = tot_ca == 0 ? null : tot_ca.ToString("N2");
        }

        /// <summary>
        /// Reads one data row, overwrites its converted and gain cells, and adds its figures to the
        /// caller's totals. Any value typed into a derived column is replaced on every
        /// recalculation.
        /// </summary>
        private void S01_Rowsumm(
            DataGridViewRow row,
            ref double share,
            ref double pro_us,
            ref double pro_ca,
            ref double acb_us,
            ref double acb_ca,
            ref double exp_us,
            ref double exp_ca,
            ref double tot_us,
            ref double tot_ca)
        {
            // The share count is summed as entered, with no currency conversion.
            share += Getting.DoubleFromCell(row.Cells[3]);

            // Each amount and its rate are read separately, so a row with an amount but no rate
            // still counts.
            double proceeds = Getting.DoubleFromCell(row.Cells[4]);
            double proceedsRate = Getting.DoubleFromCell(row.Cells[5]);
            // A rate of zero or less means the amount is already in Canadian dollars. For example,
            // 1,000 at a rate of 1.35 gives 1,350.00, and with no rate it stays 1,000.
            double proceedsCa = proceedsRate > 0 ? proceeds * proceedsRate : proceeds;
            pro_us += proceeds;
            pro_ca += proceedsCa;
            // A converted value of zero clears the cell instead of showing 0.00, in the same way
            // as the summary row.
            row.Cells[6].Value = proceedsCa == 0 ? null : proceedsCa.ToString("N2");

            double acb = Getting.DoubleFromCell(row.Cells[7]);
            double acbRate = Getting.DoubleFromCell(row.Cells[8]);
            // This uses the same rule as proceeds. For example, a cost base of 500 at a rate of
            // 1.30 gives 650.00.
            double acbCa = acbRate > 0 ? acb * acbRate : acb;
            acb_us += acb;
            acb_ca += acbCa;
            row.Cells[9].Value = acbCa == 0 ? null : acbCa.ToString("N2");

            double expenses = Getting.DoubleFromCell(row.Cells[10]);
            double expensesRate = Getting.DoubleFromCell(row.Cells[11]);
            // For example, expenses of 20 with no rate stay 20.00 in Canadian dollars.
            double expensesCa = expensesRate > 0 ? expenses * expensesRate : expenses;
            exp_us += expenses;
            exp_ca += expensesCa;
            row.Cells[12].Value = expensesCa == 0 ? null : expensesCa.ToString("N2");

            // Gain is proceeds minus cost base minus expenses. It is worked out both in the
            // entered currency and in Canadian dollars, each from its own converted figures.
            double gain = proceeds - acb - expenses;
            // Using the examples above, proceeds of 1,000 at 1.35 give 1,350, a cost base of 500
            // at 1.30 gives 650, and expenses are 20. This makes gain 480 and gainCa 680, because
            // each part carries its own rate.
            double gainCa = proceedsCa - acbCa - expensesCa;
            tot_us += gain;
            tot_ca += gainCa;
            // A loss is a negative number and is shown with a minus sign. Only an exact zero
            // leaves the cell empty.
            row.Cells[13].Value = gain == 0 ? null : gain.ToString("N2");
            row.Cells[14].Value = gainCa == 0 ? null : gainCa.ToString("N2");
        }
    }
}

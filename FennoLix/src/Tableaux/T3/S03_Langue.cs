/*
 * Switches the Table 3 screen between English and French and translates its saved row data to
 * match. English() and French() relabel the title, the copy and insert menus, the add and
 * recalculate buttons, and the column headers. They also refill the type and response choice
 * lists, then rewrite the type and leap-year text already in the grid's cells. Summary/Sommaire
 * and Type_E/Type_F do the same kind of swap on rows held as string arrays. In every Const pair
 * used here, index 0 is the text English() applies and index 1 the text French() applies; the
 * class keeps no state of its own.
 */
using FennoLix.Utiles;
using System;
using System.Collections.Generic;

namespace FennoLix.Tableaux.T3
{
    /// <summary>
    /// Holds no fields: every method works only on the screen object or list passed to it, so calls
    /// can come in any order.
    /// </summary>
    class S03_Langue
    {
        /// <summary>
        /// The shortcut flag only decides whether the insert and delete menu labels show their
        /// keyboard hints; every other label is the same either way.
        /// </summary>
        public void English(S03 s, bool shortcut)
        {
            s.tabletitle.Text = "Table 3 - Disposition of notes and Treasury bills (short term)";
            s.copie.MenuItems[0].Text = Const.COPY[0];
            s.copie.MenuItems[1].Text = Const.PASTE[0];
            s.copie.MenuItems[2].Text = Const.DELETE[0];
            s.types[0] = Const.BOND[0];
            s.types[1] = Const.BILL[0];
            s.types[2] = Const.NOTE[0];
            // The response list is ordered blank, no, yes, so slot 0 gives the leap-year choice an
            // empty entry.
            s.response[0] = string.Empty;
            s.response[1] = Const.NON[0];
            s.response[2] = Const.YES[0];

            // Header and tooltip texts are matched to grid columns by position, so their order
            // must follow the grid's column order.
            string[] entete = {
                "#",
                "Sell date",
                "Description",
                "Type",
                "Face value",
                "ACB",
                "Proceeds of disposition",
                "Effective rate",
                "Number of days held",
                "Leap year [yes/no]",
                "Interest",
                "Capital gain/loss"
            };
            string[] infobulle = {
                "Transaction number",
                "Enter the date of the transaction in dd-mm-yyyy format.",
                "Enter the identifying name of the security.",
                "Based on your selection either 'Treasury bill' or 'Note' will be entered.",
                "Enter the face value of the security.",
                "Enter the ACB of the security.",
                "Enter the proceeds received as a result of the sale of the security.",
                "Enter the effective rate of the security.",
                "Enter the number of days the security was held. It should be less than 365 or 366 in the case of a leap year.",
                "Will populate automatically based on the transaction date.",
                "Will be calculated automatically based on the information provided above.",
                "Will be calculated automatically based on the information provided above."
            };

            // The loop runs to the grid's column count, so both arrays need at least that many
            // entries (twelve here), or indexing past their end throws.
            for (int i = 0; i < s.data.ColumnCount; i++)
            {
                s.data.Columns[i].HeaderText = entete[i];
                s.data.Columns[i].ToolTipText = infobulle[i];
            }

            if (shortcut)
            {
                s.btnAddBill.Text = "Treasury bill";
                s.btnAddnote.Text = "Note";
                s.menu.MenuItems[0].Text = "Insert \"bond\"";
                s.menu.MenuItems[1].Text = "Insert \"treasury-bill\" (Ctrl + shift + 1)";
                s.menu.MenuItems[2].Text = "Insert \"note\" (Ctrl + shift + 2)";
                s.menu.MenuItems[3].Text = "Delete this line (Ctrl +D)";
            }
            else
            {
                s.btnAddBill.Text = "Treasury bill";
                s.btnAddnote.Text = "Note";
                s.menu.MenuItems[0].Text = "Insert \"bond\"";
                s.menu.MenuItems[1].Text = "Insert \"treasury-bill\"";
                s.menu.MenuItems[2].Text = "Insert \"note\"";
                s.menu.MenuItems[3].Text = "Delete this line";
            }

            s.btnRecalc.Text = "Recalculate";

            // Cells already filled in keep their meaning across the switch: a French type or
            // yes/no value becomes the English one, while null cells and text matching no known
            // French value are left as they are.
            foreach (System.Windows.Forms.DataGridViewRow row in s.data.Rows)
            {
                // Only the type and leap-year columns hold translatable words; dates and amounts
                // are not touched.
                System.Windows.Forms.DataGridViewCell cell = row.Cells[(int)TAB03_COLUMN.TYPE];
                System.Windows.Forms.DataGridViewCell cell2 = row.Cells[(int)TAB03_COLUMN.LEAP_YEAR];
                if (cell.Value != null)
                {
                    string name = cell.Value.ToString();
                    if (name == Const.BOND[1])
                    {
                        cell.Value = Const.BOND[0];
                    }
                    else if (name == Const.BILL[1])
                    {
                        cell.Value = Const.BILL[0];
                    }
                    else if (name == Const.NOTE[1])
                    {
                        cell.Value = Const.NOTE[0];
                    }
                }

                if (cell2.Value != null)
                {
                    string name = cell2.Value.ToString();
                    if (name == Const.YES[1])
                    {
                        cell2.Value = Const.YES[0];
                    }
                    else if (name == Const.NON[1])
                    {
                        cell2.Value = Const.NON[0];
                    }
                }
            }
            // Blanks the leap-year cell of the grid's last row after translation; this needs at
            // least one row, since an empty grid would give index -1.
            s.data.Rows[s.data.Rows.Count - 1].Cells[(int)TAB03_COLUMN.LEAP_YEAR].Value = string.Empty;
        }

        /// <summary>
        /// Mirrors English() with the Const indexes swapped. With no separate tooltip array, each
        /// column's tooltip is set to its French header text.
        /// </summary>
        public void French(S03 s, bool shortcut)
        {
            s.tabletitle.Text = "Tableau 3 - Disposition de billets et de bons du Trésor (à court terme)";
            s.copie.MenuItems[0].Text = Const.COPY[1];
            s.copie.MenuItems[1].Text = Const.PASTE[1];
            s.copie.MenuItems[2].Text = Const.DELETE[1];
            s.types[0] = Const.BOND[1];
            s.types[1] = Const.BILL[1];
            s.types[2] = Const.NOTE[1];
            s.response[0] = string.Empty;
            s.response[1] = Const.NON[1];
            s.response[2] = Const.YES[1];

            string[] entete = {
                "#",
                "Date de la vente",
                "Description",
                "Type",
                "Valeur nominale",
                "PBR",
                "Produit de disposition",
                "Taux effectif",
                "Nombre de jours détenus",
                "Année bissextile [Oui/Non]",
                "Intérêts",
                "Gains en capital / perte"
            };

            for (int i = 0; i < s.data.ColumnCount; i++)
            {
                s.data.Columns[i].HeaderText = entete[i];
                s.data.Columns[i].ToolTipText = entete[i];
            }

            if (shortcut)
            {
                s.btnAddBill.Text = "Bon du Trésor";
                s.btnAddnote.Text = "Autre";
                s.menu.MenuItems[0].Text = "Insérer une \"obligation\"";
                s.menu.MenuItems[1].Text = "Insérer un \"bon du Trésor\" (Ctrl + shift + 1)";
                s.menu.MenuItems[2].Text = "Insérer un \"billet\" (Ctrl + shift + 2)";
                s.menu.MenuItems[3].Text = "Supprimer cette ligne (Ctrl +D)";
            }
            else
            {
                s.btnAddBill.Text = "Bon du Trésor";
                s.btnAddnote.Text = "Autre";
                s.menu.MenuItems[0].Text = "Insérer une \"obligation\"";
                s.menu.MenuItems[1].Text = "Insérer un \"bon du Trésor\"";
                s.menu.MenuItems[2].Text = "Insérer un \"billet\"";
                s.menu.MenuItems[3].Text = "Supprimer cette ligne";
            }

            s.btnRecalc.Text = "Recalculer";

            // Reverse of the English pass: English type and yes/no text in existing cells becomes
            // French, and unmatched or null values stay unchanged.
            foreach (System.Windows.Forms.DataGridViewRow row in s.data.Rows)
            {
                System.Windows.Forms.DataGridViewCell cell = row.Cells[(int)TAB03_COLUMN.TYPE];
                System.Windows.Forms.DataGridViewCell cell2 = row.Cells[(int)TAB03_COLUMN.LEAP_YEAR];
                if (cell.Value != null)
                {
                    string name = cell.Value.ToString();
                    if (name == Const.BOND[0]) { cell.Value = Const.BOND[1]; }
                    else if (name == Const.BILL[0]) { cell.Value = Const.BILL[1]; }
                    else if (name == Const.NOTE[0]) { cell.Value = Const.NOTE[1]; }
                }

                if (cell2.Value != null)
                {
                    string name = cell2.Value.ToString();
                    if (name == Const.YES[0]) { cell2.Value = Const.YES[1]; }
                    else if (name == Const.NON[0]) { cell2.Value = Const.NON[1]; }
                }
            }
            // Same last-row leap-year reset as in English(), with the same need for at least one
            // row.
            s.data.Rows[s.data.Rows.Count - 1].Cells[(int)TAB03_COLUMN.LEAP_YEAR].Value = string.Empty;
        }

        /// <summary>
        /// Only the final row is checked, and only at index 2, the description column. If it holds
        /// the French summary label it becomes the English one. For an empty list, or a last row
        /// with any other description, nothing changes.
        /// </summary>
        public void Summary(List<string[]> list)
        {
            if (list.Count > 0 && list[list.Count - 1][2] == Const.T3_SUM_F)
            {
                list[list.Count - 1][2] = Const.T3_SUM_E;
            }
        }

        /// <summary>
        /// Reverse of Summary(): an English summary label in the last row's description becomes the
        /// French one.
        /// </summary>
        public void Sommaire(List<string[]> list)
        {
            if (list.Count > 0 && list[list.Count - 1][2] == Const.T3_SUM_E)
            {
                list[list.Count - 1][2] = Const.T3_SUM_F;
            }
        }

        /// <summary>
        /// Every row is edited in place and must have entries up to the leap-year column. A type
        /// that is already English, or matches no known value, is left unchanged.
        /// </summary>
        public void Type_E(List<string[]> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                string type = list[i][(int)TAB03_COLUMN.TYPE];
                if (type == Const.BILL[1])
                {
                    list[i][(int)TAB03_COLUMN.TYPE] = Const.BILL[0];
                }
                else if (type == Const.BOND[1])
                {
                    list[i][(int)TAB03_COLUMN.TYPE] = Const.BOND[0];
                }
                else if (type == Const.NOTE[1])
                {
                    list[i][(int)TAB03_COLUMN.TYPE] = Const.NOTE[0];
                }

                // lyear keeps the value read before any change. The two independent ifs below
                // therefore both test the original text, and a value written by the first cannot
                // be matched again by the second.
                string lyear = list[i][(int)TAB03_COLUMN.LEAP_YEAR];
                if (lyear == Const.YES[1])
                {
                    list[i][(int)TAB03_COLUMN.LEAP_YEAR] = Const.YES[0];
                }
                if (lyear == Const.NON[1])
                {
                    list[i][(int)TAB03_COLUMN.LEAP_YEAR] = Const.NON[0];
                }
            }
        }

        /// <summary>
        /// Mirror of Type_E(), turning English type and yes/no text into French in place for every
        /// row.
        /// </summary>
        public void Type_F(List<string[]> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                string type = list[i][(int)TAB03_COLUMN.TYPE];
                if (type == Const.BILL[0])
                {
                    list[i][(int)TAB03_COLUMN.TYPE] = Const.BILL[1];
                }
                else if (type == Const.BOND[0])
                {
                    list[i][(int)TAB03_COLUMN.TYPE] = Const.BOND[1];
                }
                else if (type == Const.NOTE[0])
                {
                    list[i][(int)TAB03_COLUMN.TYPE] = Const.NOTE[1];
                }

                // As in Type_E(), both checks test the value read here, not the cell after the
                // first replacement.
                string lyear = list[i][(int)TAB03_COLUMN.LEAP_YEAR];
                if (lyear == Const.YES[0])
                {
                    list[i][(int)TAB03_COLUMN.LEAP_YEAR] = Const.YES[1];
                }
                if (lyear == Const.NON[0])
                {
                    list[i][(int)TAB03_COLUMN.LEAP_YEAR] = Const.NON[1];
                }
            }
        }
    }
}

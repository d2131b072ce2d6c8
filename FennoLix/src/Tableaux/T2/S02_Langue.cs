/*
 * Sets every visible text of the Table 2 section in English or French: the title, both context
 * menus, the grid column headers and tooltips, the button labels, and a per-language array of
 * twelve tip strings. English and French write the same controls in the same order and differ only
 * in wording. The shortcut flag only chooses menu labels with or without the key combination in
 * them. Type_E and Type_F translate, in place, the type value at index 2 of each row array between
 * the two languages. The S02 instance must already hold its menus, its buttons and the named
 * columns before either language method runs, or the lookups fail at run time.
 */
using System;
using System.Collections.Generic;

using FennoLix.Utiles;

namespace FennoLix.Tableaux.T2
{
    /// <summary>
    /// Holds no state besides the two tip arrays, so its methods can be called again whenever the
    /// language changes.
    /// </summary>
    public class S02_Langue
    {
        /// <summary>
        /// Both language methods fill indexes 0 to 6 and 8 to 11 and never assign index 7, which
        /// keeps its default null. Callers reading these arrays should expect a null there.
        /// </summary>
        public string[] e_tip = new string[12];
        public string[] f_tip = new string[12];

        /// <summary>
        /// Table 2 default language (English)
        /// </summary>
        /// <param name="s">Section 2 of the MainForm class</param>
        /// <param name="shortcut">If keyboard shortcut is active or not</param>
        public void English(S02 s, bool shortcut)
        {
            //Section Title
            s.tabletitle.Text = "Table 2 - Disposition of similar properties (Adjusted cost base)";

            //Tooltip (Table and Rows header)
            s.copie.MenuItems[0].Text = Const.COPY[0];
            // The copy, paste and delete labels come from shared Const arrays: slot 0 is used here
            // for English, and slot 1 in French.
            s.copie.MenuItems[1].Text = Const.PASTE[0];
            s.copie.MenuItems[2].Text = Const.DELETE[0];

            // This second menu acts on the whole table (add, rename, delete). French fills the
            // same three slots in the same order, so the item positions must stay aligned across
            // both methods.
            s.label.MenuItems[0].Text = "Add a new table";
            s.label.MenuItems[1].Text = "Rename this table";
            s.label.MenuItems[2].Text = "Delete this table";

            //Datagridview Columns Tooltip
            s.data.Columns["number"].HeaderText = "#";
            // Columns are looked up by name, so these keys must match the names the grid was built
            // with. A renamed column needs the change in both methods.
            s.data.Columns["number"].ToolTipText = "Transaction number";

            s.data.Columns["date"].HeaderText = "Transaction date [dd-mm-yyyy]";
            s.data.Columns["date"].ToolTipText = "The date a security was bought, sold, or split (reverse-split).";

            s.data.Columns["type"].HeaderText = "Type";
            s.data.Columns["type"].ToolTipText = "The type of transaction may be opening, buy, sell, split, or reverse split.";

            s.data.Columns["share"].HeaderText = "Number of shares";
            s.data.Columns["share"].ToolTipText = "Provide the number of shares involved in the transaction.";

            s.data.Columns["cost"].HeaderText = "Cost per share";
            s.data.Columns["cost"].ToolTipText = "Individual share price of the security on the transaction date.";

            s.data.Columns["total"].HeaderText = "Total cost";
            s.data.Columns["total"].ToolTipText = "This field will automatically be calculated for you based on the cost per share multiplied by the number of shares.";

            s.data.Columns["average"].HeaderText = "Average cost";
            s.data.Columns["average"].ToolTipText = "The average cost will be calculated based on the total number of shares acquired and the average cost per share once a sale is incurs.";

            s.data.Columns["factor"].HeaderText = "X Factor";
            s.data.Columns["factor"].ToolTipText = "Factor relating to split or reverse split of shares.";

            s.data.Columns["proceed"].HeaderText = "Proceeds of disposition";
            s.data.Columns["proceed"].ToolTipText = "Provide the total proceeds received for selling a portion or all your shares on this date.";

            s.data.Columns["acb"].HeaderText = "ACB";
            s.data.Columns["acb"].ToolTipText = "";

            s.data.Columns["expense"].HeaderText = "Expenses";
            s.data.Columns["expense"].ToolTipText = "Provide any expenses and/or commissions incurred.";

            s.data.Columns["gain"].HeaderText = "Gain or Loss";
            s.data.Columns["gain"].ToolTipText = "Will be calculated based on the above pertinent information provided by you.";

            // Only the label text changes here. Binding the Ctrl keys is not done in this class,
            // so these labels must be kept in step with that binding.
            if (shortcut)
            {
                s.menu.MenuItems[0].Text = "Insert \"transaction\" (Ctrl + Shift + 1)";
                s.menu.MenuItems[1].Text = "Delete current row (Ctrl + D)";
            }
            else
            {
                s.menu.MenuItems[0].Text = "Insert \"transaction\"";
                s.menu.MenuItems[1].Text = "Delete current row";
            }

            //Buttons & Tooltip
            s.btnAdd.Text = "Add transaction";
            s.btnClosing.Text = "Closing balance / Recalculate";

            // The twelve tips follow the order in which the columns are labelled above: number,
            // date, type, share, cost, total, average, factor, proceed, acb, expense, gain. Slot 4
            // (cost) is set to an empty string, and slot 7 (factor) is left unset.
            e_tip[0] = "Number of sales done inside the tax year";
            e_tip[1] = "Taxyear";
            e_tip[2] = "Closing balance";
            e_tip[3] = "Number of shares at closing balance";
            e_tip[4] = "";
            e_tip[5] = "Total amount at closing balance";
            e_tip[6] = "Average cost per share";

            // Slots 8 to 10 line up with the proceed, acb and expense columns and name the DT Max
            // option 3 fields they feed.
            e_tip[8] = "DT Max : Capital-Gains (option 3) - Proceed";
            e_tip[9] = "DT Max : Capital-Gains (option 3) - ACB";
            e_tip[10] = "DT Max : Capital-Gains (option 3) - Expenses";

            // Slot 11 is the gain column's tip.
            e_tip[11] = "DT Max will calculate this amount";
        }

        /// <summary>
        /// Table 2 alternative language (French)
        /// </summary>
        /// <param name="s">Section 2 of the MainForm class</param>
        /// <param name="shortcut">If keyboard shortcut is active or not</param>
        public void French(S02 s, bool shortcut)
        {
            //Section Title
            s.tabletitle.Text = "Tableau 2 - Ventes d'actions de même groupe (Prix de base rajusté)";

            //Tooltip (Table and Rows header)
            s.copie.MenuItems[0].Text = Const.COPY[1];
            // French reads slot 1 of the same Const arrays that English reads at slot 0.
            s.copie.MenuItems[1].Text = Const.PASTE[1];
            s.copie.MenuItems[2].Text = Const.DELETE[1];

            s.label.MenuItems[0].Text = "Ajouter un nouveau tableau";
            s.label.MenuItems[1].Text = "Renommer ce tableau";
            s.label.MenuItems[2].Text = "Supprimer ce tableau";

            //Datagridview Columns Tooltip
            s.data.Columns["number"].HeaderText = "#";
            s.data.Columns["number"].ToolTipText = "Numéro de transaction";

            s.data.Columns["date"].HeaderText = "Date de transaction [dd-mm-yyyy]";
            s.data.Columns["date"].ToolTipText = "Entrer la date de la transaction jj-mm-aaaa ou jj-mm";

            s.data.Columns["type"].HeaderText = "Type";
            s.data.Columns["type"].ToolTipText = "Type de transaction : achat, vente, fractionnement, consolidation, total ou balance";

            s.data.Columns["share"].HeaderText = "Nombre d'action";
            s.data.Columns["share"].ToolTipText = "Nombre d'actions transigées";

            s.data.Columns["cost"].HeaderText = "Coût par action";
            s.data.Columns["cost"].ToolTipText = "Coût par action";

            s.data.Columns["total"].HeaderText = "Coût total";
            s.data.Columns["total"].ToolTipText = "Ce champ est automatiquement calculé.";

            s.data.Columns["average"].HeaderText = "Coût moyen";
            s.data.Columns["average"].ToolTipText = "Ce montant est calculé.";

            s.data.Columns["factor"].HeaderText = "Facteur";
            s.data.Columns["factor"].ToolTipText = "Inscrivez le facteur de fractionnement ou de consolidation";

            s.data.Columns["proceed"].HeaderText = "Disposition";
            s.data.Columns["proceed"].ToolTipText = "Montant de la vente";

            s.data.Columns["acb"].HeaderText = "PBR";
            s.data.Columns["acb"].ToolTipText = "Prix de base rajusté (montant calculé)";

            s.data.Columns["expense"].HeaderText = "Dépense";
            s.data.Columns["expense"].ToolTipText = "Dépenses effectuées lors de la transaction";

            s.data.Columns["gain"].HeaderText = "Gain ou perte";
            s.data.Columns["gain"].ToolTipText = "Gain ou perte pour cette transaction";

            // Same branch as in English: only the visible menu text changes with the shortcut
            // flag.
            if (shortcut)
            {
                s.menu.MenuItems[0].Text = "Insérer \"transaction\" (Ctrl + Shift + 1)";
                s.menu.MenuItems[1].Text = "Supprimer cette ligne (Ctrl + D)";
            }
            else
            {
                s.menu.MenuItems[0].Text = "Insérer \"transaction\"";
                s.menu.MenuItems[1].Text = "Supprimer cette ligne";
            }

            //Buttons & Tooltip
            s.btnAdd.Text = "Ajouter transaction";
            s.btnClosing.Text = "Solde de fermeture / Recalculer";

            // f_tip is filled index for index like e_tip, so code that picks one array by language
            // can use the same index for either one.
            f_tip[0] = "Nombre de ventes faites durant l'année d'imposition";
            f_tip[1] = "Année d'imposition";
            f_tip[2] = "Solde de fermeture";
            f_tip[3] = "Nombre d'actions à la fin d'année";
            f_tip[4] = "";
            f_tip[5] = "Montant total des actions restantes";
            f_tip[6] = "Coût moyen par action";

            f_tip[8] = "DT Max : Gain-Capital (option 3) - Produit";
            f_tip[9] = "DT Max : Gain-Capital  (option 3) - PBR";
            f_tip[10] = "DT Max : Gain-Capital  (option 3) - Deboursé";

            f_tip[11] = "DT Max va calculer ce montant";
        }

        /// <summary>
        /// Translation (Language) for Type Column (Table 2)
        /// </summary>
        /// <param name="list">List<string[]> type</param>
        public void Type_F(List<string[]> list)
        {
            //Second Column (language)
            for (int a = 0; a < list.Count; a++)
            {
                // Each row array must have at least three elements, or indexing index 2 throws.
                // The match is exact and case-sensitive, so a value such as "buy" or "Buy " falls
                // to default and stays as it is. For example, a row whose index 2 holds "Reverse
                // split" comes out holding "Consolidation". A value that is already French also
                // falls to default, so calling this twice leaves the rows unchanged.
                switch (list[a][2])
                {
                    case "Opening":
                        list[a][2] = "Ouverture";
                        break;
                    case "Buy":
                        list[a][2] = "Achat";
                        break;
                    case "Sell":
                        list[a][2] = "Vente";
                        break;
                    case "Closing":
                        list[a][2] = "Fermeture";
                        break;
                    case "Total":
                        list[a][2] = "Total";
                        break;
                    case "Balance":
                        list[a][2] = "Balance";
                        break;
                    // The two split kinds get distinct French terms. Consolidation is the reverse
                    // split and Fractionnement is the stock split, and Type_E maps them back the
                    // same way.
                    case "Reverse split":
                        list[a][2] = "Consolidation";
                        break;
                    case "Stock split":
                        list[a][2] = "Fractionnement";
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Translation (Language) for Type Column (Table 2)
        /// </summary>
        /// <param name="list">List<string[]> type</param>
        public void Type_E(List<string[]> list)
        {
            //Second Column (language)
            for (int a = 0; a < list.Count; a++)
            {
                // This is the exact inverse of Type_F for the eight labels, so running Type_F and
                // then Type_E returns each known label to its original English text. Unknown
                // values pass through both methods unchanged.
                switch (list[a][2])
                {
                    case "Ouverture":
                        list[a][2] = "Opening";
                        break;
                    case "Achat":
                        list[a][2] = "Buy";
                        break;
                    case "Vente":
                        list[a][2] = "Sell";
                        break;
                    case "Fermeture":
                        list[a][2] = "Closing";
                        break;
                    // Total and Balance are spelled the same in both languages. These cases leave
                    // the value as it is, just as default would.
                    case "Total":
                        list[a][2] = "Total";
                        break;
                    case "Balance":
                        list[a][2] = "Balance";
                        break;
                    case "Consolidation":
                        list[a][2] = "Reverse split";
                        break;
                    case "Fractionnement":
                        list[a][2] = "Stock split";
                        break;
                    default:
                        break;
                }
            }
        }
    }
}

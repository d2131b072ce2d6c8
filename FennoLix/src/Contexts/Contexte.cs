/*
 * Context menu for the data grids whose items are created blank and then labelled per grid and per
 * language. The constructor makes a fixed number of empty items. English or French then fills in
 * texts for a grid name, and the *_Enabled methods toggle items for the row the menu is opened on.
 * The item indices used by the labelling and enabling methods must line up, and the menu needs at
 * least 13 items before S02 is labelled, or indexing throws.
 */
using FennoLix.Forms;
using FennoLix.Utiles;
using System;
using System.Windows.Forms;

namespace FennoLix.Contexts
{
    public class Contexte : ContextMenu
    {
        /// <summary>
        /// nbre sets the item count for the life of the menu; the labelling methods only change
        /// texts, never add items.
        /// </summary>
        public Contexte(int nbre)
        {
            MenuItems.Clear();
            for (int i = 0; i < nbre; i++)
            {
                MenuItems.Add("");
            }
        }

        public void English(string gridname, bool shortcuts)
        {
            // English matches grid names case-insensitively by upper-casing them, while French
            // compares them as given, so 's02' is labelled in English only.
            string grid = gridname.ToUpper();
            switch (grid)
            {

                // There is no S00 case here, so an S00 menu keeps blank items when English is
                // chosen.
                case ("S01"):
                    MenuItems[0].Text = shortcuts ? "Insert a line (Ctrl+Shift+1)" : "Insert a line";
                    MenuItems[1].Text = shortcuts ? "Delete current line (Ctrl+D)" : "Delete current line";
                    break;
                case ("S02"):
                    // Items 0 to 3 insert and items 7 to 10 add, each pair sharing a digit in its
                    // shortcut: Ctrl+Shift for insert, Ctrl alone for add.
                    MenuItems[0].Text = shortcuts ? "Insert \"buy\" (Ctrl+Shift+1)" : "Insert \"buy\"";
                    MenuItems[1].Text = shortcuts ? "Insert \"sell\" (Ctrl+Shift+2)" : "Insert \"sell\"";
                    MenuItems[2].Text = shortcuts ? "Insert \"stock split\" (Ctrl+Shift+3)" : "Insert \"stock split\"";
                    MenuItems[3].Text = shortcuts ? "Insert \"reverse split\" (Ctrl+Shift+4)" : "Insert \"reverse split\"";
                    // A MenuItem whose text is '-' is shown as a separator line.
                    MenuItems[4].Text = "-";
                    MenuItems[5].Text = shortcuts ? "Delete current row (Ctrl+D)" : "Delete current row";
                    MenuItems[6].Text = "-";
                    MenuItems[7].Text = shortcuts ? "Add \"buy\" (Ctrl+1)" : "Add \"buy\"";
                    MenuItems[8].Text = shortcuts ? "Add \"sell\" (Ctrl+2)" : "Add \"sell\"";
                    MenuItems[9].Text = shortcuts ? "Add \"stock split\" (Ctrl+3)" : "Add \"stock split\"";
                    MenuItems[10].Text = shortcuts ? "Add \"reverse split\" (Ctrl+4)" : "Add \"reverse split\"";
                    MenuItems[11].Text = "-";
                    // The closing balance item has no shortcut in either mode.
                    MenuItems[12].Text = "Add \"closing balance\"";
                    break;
                case ("S03"):
                    MenuItems[0].Text = "Insert \"bond\"";
                    MenuItems[1].Text = shortcuts ? "Insert \"Treasury bill\"  (Ctrl+shift+1)" : "Insert \"Treasury bill\"";
                    MenuItems[2].Text = shortcuts ? "Insert \"note\" (Ctrl+shift+2)" : "Insert \"note\"";
                    MenuItems[3].Text = shortcuts ? "Delete current row (Ctrl+D)" : "Delete current row";
                    break;
            }
        }

        public void French(string grid, bool shortcuts)
        {
            switch (grid)
            {
                // S00 has no shortcut variants, so shortcuts is ignored for it.
                case ("S00"):
                    MenuItems[0].Text = "Ajouter un PBR";
                    MenuItems[1].Text = "Renommer ce PBR";
                    MenuItems[2].Text = "Supprimer ce PBR";
                    break;
                case ("S01"):
                    MenuItems[0].Text = shortcuts ? "Insérer une ligne (Ctrl+Shif+1)" : "Insérer une ligne";
                    MenuItems[1].Text = shortcuts ? "Supprimer cette line (Ctrl+D)" : "Supprimer cette line";
                    break;
                case ("S02"):
                    MenuItems[0].Text = shortcuts ? "Insérer un \"achat\" (Ctrl+Shift+1)" : "Insérer un \"achat\"";
                    MenuItems[1].Text = shortcuts ? "Insérer une \"vente\" (Ctrl+Shift+2)" : "Insérer une \"vente\"";
                    MenuItems[2].Text = shortcuts ? "Insérer \"fractionnement d'actions\" (Ctrl+Shift+3)" : "Insérer \"fractionnement d'actions\"";
                    MenuItems[3].Text = shortcuts ? "Insérer \"consolidation d'actions\" (Ctrl+Shift+4)" : "Insérer \"consolidation d'actions\"";
                    MenuItems[4].Text = "-";
                    MenuItems[5].Text = shortcuts ? "Supprimer cette ligne (Ctrl+D)" : "Supprimer cette ligne";
                    MenuItems[6].Text = "-";
                    MenuItems[7].Text = shortcuts ? "Ajouter un \"achat\" (Ctrl+1)" : "Ajouter un \"achat\"";
                    MenuItems[8].Text = shortcuts ? "Ajouter une \"vente\" (Ctrl+2)" : "Ajouter une \"vente\"";
                    MenuItems[9].Text = shortcuts ? "Ajouter \"fractionnement d'actions\" (Ctrl+3)" : "Ajouter \"fractionnement d'actions\"";
                    MenuItems[10].Text = shortcuts ? "Ajouter \"consolidation d'actions\" (Ctrl+4)" : "Ajouter \"consolidation d'actions\"";
                    MenuItems[11].Text = "-";
                    MenuItems[12].Text = "Ajouter \"solde de clôture\"";
                    break;
                case ("S03"):
                    MenuItems[0].Text = "Insérer une \"obligation\"";
                    MenuItems[1].Text = shortcuts ? "Insérer un \"bon du Trésor\" (Ctrl+shift+1)" : "Insérer un \"bon du Trésor\"";
                    MenuItems[2].Text = shortcuts ? "Insérer un \"billet\" (Ctrl+shift+2)" : "Insérer un \"billet\"";
                    MenuItems[3].Text = shortcuts ? "Supprimer cette ligne (Ctrl+D)" : "Supprimer cette ligne";
                    break;
            }
        }

        /// <summary>
        /// Item 2, labelled as the PBR delete item, is enabled only while table_2 holds at least
        /// one table.
        /// </summary>
        public void S00_Enable(MainForm f1) { MenuItems[2].Enabled = (f1.table_2.Count != 0); }
        /// <summary>
        /// Total rows cannot be deleted, so item 1, the delete item, is disabled for TOTAL.
        /// </summary>
        public void S01_Enabled(Const.TYPE c) { MenuItems[1].Enabled = (c != Const.TYPE.TOTAL); }
        /// <summary>
        /// The first seven items are re-enabled on every call, so a restriction from the previous
        /// row does not persist. A closing row disables item 4 and an OPEN row disables item 6.
        /// </summary>
        public void S02_Enabled(Const.TYPE c, bool isClosing)
        {
            MenuItems[0].Enabled = true;
            MenuItems[1].Enabled = true;
            MenuItems[2].Enabled = true;
            MenuItems[3].Enabled = true;
            MenuItems[4].Enabled = true;
            MenuItems[5].Enabled = true;
            MenuItems[6].Enabled = true;
            if (isClosing) { MenuItems[4].Enabled = false; }
            if (c == Const.TYPE.OPEN) { MenuItems[6].Enabled = false; }
            if (c == Const.TYPE.BUY) { MenuItems[0].Enabled = true; }
        }

        /// <summary>
        /// Item 3 is the delete item for S03, disabled on TOTAL rows just as S01's item 1 is.
        /// </summary>
        public void S03_Enabled(Const.TYPE c) { MenuItems[3].Enabled = (c != Const.TYPE.TOTAL); }
    }
}

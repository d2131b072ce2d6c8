/*
 * Applies French text to the main form in the same way as English. Set_Menu first copies
 * pref.shortcuts, fills the phrase fields, then relabels the menus, toolbar, client panel and
 * timer buttons, and asks the open and search forms to relabel themselves. Language reads the
 * phrase fields through its Get_* methods whenever pref.program_langue is "F", and its constructor
 * calls Fra once so they are filled before any menu is built. Get_Relation and Get_Status map the
 * client's numeric codes to French words, using the same code tables as English.
 */
using System.Windows.Forms;
using FennoLix.Utiles;

namespace FennoLix.Languages
{
    /// <summary>
    /// Language holds a single instance, so the phrase fields keep their values between switches.
    /// </summary>
    public class French
    {
        #region variables
        /// <summary>
        /// Mirrors pref.shortcuts; it is set both in Set_Menu here and by Language.Reset just
        /// before that call.
        /// </summary>
        internal bool shortcuts = false;
        /// <summary>
        /// Empty until Fra runs; reverse and split hold the words for the reverse split and stock
        /// split rows returned by Language.Get_Reverse and Get_Split.
        /// </summary>
        internal string ouverture = string.Empty;
        internal string achat = string.Empty;
        internal string vente = string.Empty;
        internal string fermeture = string.Empty;
        internal string total = string.Empty;
        internal string balance = string.Empty;
        internal string split = string.Empty;
        internal string reverse = string.Empty;
        internal string copy = string.Empty;
        internal string paste = string.Empty;
        internal string delete = string.Empty;
        #endregion

        #region calls
        /// <summary>
        /// The copy of pref.shortcuts and the Fra call come before the menu methods, so Language's
        /// getters return French as soon as the labels change. The Get_Status and Get_Relation text
        /// reaches the form through Language.Set_All.
        /// </summary>
        internal void Set_Menu(Forms.MainForm f)
        {
            shortcuts = f.pref.shortcuts;
            Fra();
            Menu_1(f);
            Menu_2(f);
            f.fopen.Language();
            Main_Client(f);
            f.fsearch.Language();
            Get_Status(f);
            Get_Relation(f);
        }
        #endregion

        #region fra
        /// <summary>
        /// Assigns fixed strings, so repeated calls on each switch give the same values.
        /// </summary>
        public void Fra()
        {
            ouverture = "Ouverture";
            achat = "Achat";
            vente = "Vente";
            fermeture = "Fermeture";
            total = "Total";
            balance = "Balance";
            reverse = "Consolidation";
            split = "Fractionnement";
            copy = "Copier (Ctrl + C)";
            paste = "Coller (Ctrl + V)";
            delete = "Supprimer (Delete)";
        } // End fre

        private void Menu_1(Forms.MainForm f1)
        {
            f1.mFile.Text = "Fichier";
            f1.menu_New.Text = "Nouveau";
            f1.menu_Open.Text = "Ouvrir";
            f1.menu_Save.Text = "Sauvegarder";
            f1.menu_SaveAs.Text = "Sauvegarder sous";
            // Names the year before pref.taxyear, matching the English item.
            f1.menu_Report.Text = "Report d'un dossier de " + (f1.pref.taxyear - 1).ToString();
            f1.mExcelSaveAs.Text = "Excel - Sauvegarder...";
            // Modèle
            f1.mExcelPattern.Text = "Excel - Modèles";
            f1.menu_Excel_Patern_T01.Text = "Tableau 1 - Vente d'actions, de fonds mutuels et autres actions";
            f1.menu_Excel_Patern_T02.Text = "Tableau 2 - Vente d'actions identiques (PBR)";
            f1.menu_Excel_Patern_T03.Text = "Tableau 3 - Disposition de billets et de bons du trésor (à court terme)";
            f1.menu_Excel_Patern_T04.Text = "Tableau 4 - Reconciliation des frais médicaux";
            f1.menu_Excel_Patern_All.Text = "Tous les tableaux";
            // Import
            f1.menu_Excel_Import.Text = "Excel - Importer données";
            // Sauvegarde
            f1.menu_Excel_Save_T01.Text = "Tableau 1 - Vente d'actions, de fonds mutuels et autres actions";
            f1.menu_Excel_Save_T02.Text = "Tableau 2 - Vente d'actions identiques (PBR)";
            f1.menu_Excel_Save_T03.Text = "Tableau 3 - Disposition de billets et de bons du trésor (à court terme)";
            f1.menu_Excel_Save_T04.Text = "Tableau 4 - Réconciliation des frais médicaux";
            f1.menu_Excel_Save_All.Text = "Tous les tableaux";

            // Written in English so the item reads in the language it switches to.
            f1.mLanguage.Text = "Switch language to English";
            f1.menu_Quit.Text = "Quitter";

            f1.mTools.Text = "Outils";
            f1.menu_Export_Data.Text = "Exporter vers DT Max";
            f1.menu_T02_Add.Text = "Ajouter Tableau 2 - Vente d'actions identiques (PBR)";

            f1.mPreference.Text = "Préférences";
            // Offers the opposite of the current setting, so it shows "Cacher raccourcis" while
            // shortcuts are shown.
            f1.menu_shortcut.Text = f1.pref.shortcuts ? "Cacher raccourcis" : "Afficher raccourcis";

            f1.mSearch.Text = "Recherche";
            f1.menu_Find_Client.Text = "Rechercher un client";

            f1.mSDK.Text = "Base données";
            f1.menu_fopen.Text = "Se connecter à DT Max";

            f1.mWindow.Text = "Fenêtre";
            f1.menu_T01.Text = "Tableau 1 - Vente d'actions, de fonds mutuels et autres actions";
            f1.menu_T02.Text = "Tableau 2 - Vente d'actions identiques (PBR)";
            f1.menu_T03.Text = "Tableau 3 - Disposition de billets et de bons du trésor (à court terme)";
            f1.menu_T04.Text = "Tableau 4 - Réconciliation des frais médicaux";

            f1.mHelp.Text = "Aide ?";
        } // End menu_1

        void Menu_2(Forms.MainForm f)
        {
            // Buttons show short French codes, and their tooltips carry the full table titles.
            f.lblListeTable.Text = "Tableau #";

            f.butn_New.ToolTipText = "Nouveau fichier";
            f.butn_Open.ToolTipText = "Ouvrir...";
            f.butn_Save.ToolTipText = "Sauvegarder...";
            f.butn_SaveAs.ToolTipText = "Sauvegarder sous...";
            f.btnClose.ToolTipText = "Fermer...";
            f.butn_fopen2.ToolTipText = "Connexion à DT Max";
            f.butn_Export_Data.ToolTipText = "Exporter vers DT Max";

            f.butn_T01.ToolTipText = "Tableau 1 - Vente d'actions, de fonds mutuels et autres actions";
            f.butn_T02_Add.ToolTipText = "Ajout tableau 2 - Vente d'actions identiques (PBR)";
            f.butn_T02.ToolTipText = "Tableau 2 - Vente d'actions identiques (PBR)";
            f.butn_T03.ToolTipText = "Tableau 3 - Disposition de billets et de bons du trésor (à court terme)";
            f.butn_T04.ToolTipText = "Tableau 4 - Réconciliation des frais médicaux";

            f.butn_T01.Text = "AFM";  // Actions, Fonds mutuels
            f.butn_T02_Add.Text = "+ PBR";
            f.butn_T02.Text = "PBR";  // Prix de base rajusté
            f.butn_T03.Text = "BBT";  // Billet, Bons du trésor
            f.butn_T04.Text = "MÉDICAL";
        } // End menu_2

        private void Main_Client(Forms.MainForm f1)
        {
            // Informations client
            if (f1.lblClient.Text.StartsWith("ID") || f1.lblClient.Text == string.Empty)
            {
                // This branch is reached only while the label is empty or holds the "ID"
                // placeholder, so a loaded client name stays; a trailing "*" marking unsaved
                // changes is carried over.
                if (f1.lblClient.Text.Contains("*")) f1.lblClient.Text = "ID - Nom de famille, Prénom *";
                else f1.lblClient.Text = "ID - Nom de famille, Prénom";
            }
            // Uses the same module codes as English: 1 individual, 2 company, 3 trust; any other
            // value leaves the labels unchanged.
            switch (f1.pref.module)
            {
                case 1:
                    f1.lblFirst.Text = "Prénom";
                    f1.lblLast.Text = "Nom de famille";
                    f1.lblSin.Text = "NAS";
                    f1.lblRelation.Text = "Liens";
                    f1.lblStatus.Text = "État civil";
                    break;  // DNPI
                case 2:
                    f1.lblFirst.Text = "Nom de la compagnie";
                    f1.lblLast.Text = "";
                    f1.lblSin.Text = "";
                    f1.lblRelation.Text = "";
                    f1.lblStatus.Text = "";
                    break;  // Compagnie
                case 3:
                    f1.lblFirst.Text = "Nom de la fiducie";
                    f1.lblLast.Text = "";
                    f1.lblSin.Text = "";
                    f1.lblRelation.Text = "";
                    f1.lblStatus.Text = "";
                    break;  // Fiducie
            }

            f1.butn_Find_Client.Text = "Recherche";
            f1.lblWorkTime.Text = "Heure(s) facturable(s)";

            f1.btnStart.Text = "Démarrer";
            f1.btnEnd.Text = "Arrêter";
            f1.btnReset.Text = "Réinitialiser";
        } // End main_client
#endregion

        #region french
        public string Get_Relation(Forms.MainForm f)
        {
            // Code 0 gives an empty string and codes 1, 2 and 15 get their own names; any other
            // code, for example "11", becomes "Dépendant".
            string clientRelation;
            switch (f.client.relation.IntFromString())
            {
                case 0: clientRelation = string.Empty; break;
                case 1: clientRelation = "Chef de famille"; break;
                case 2: clientRelation = "Conjoint"; break;
                case 15: clientRelation = "Conjoint de fait"; break;
                default: clientRelation = "Dépendant"; break;
            }
            return clientRelation;
        }

        public string Get_Status(Forms.MainForm f)
        {
            // Codes 1 to 5 and 7 map to words, with "(e)" covering both genders; 0, 6 and any code
            // without a case return the empty string.
            string clientStatus = string.Empty;
            switch (f.client.status.IntFromString())
            {
                case 1: clientStatus = "Célibataire"; break;
                case 2: clientStatus = "Marié(e)"; break;
                case 3: clientStatus = "Séparé(e)"; break;
                case 4: clientStatus = "Divorcé(e)"; break;
                case 5: clientStatus = "Veuf(ve)"; break;
                case 7: clientStatus = "Conjoint de fait"; break;
            }
            return clientStatus;
        }
        #endregion
    }
}

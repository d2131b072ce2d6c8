/*
 * Asks the user yes/no questions in French or English and hands the answer back. Each method
 * selects its text by comparing langue with "F", opens a modal MessageBox with the question icon,
 * and returns the DialogResult. Most methods offer Yes, No and Cancel, so callers must handle
 * three outcomes; Q05 and Q07 offer only Yes and No. No state is kept between calls and nothing is
 * acted on here, so what each answer does is decided by the caller.
 */
using System.Windows.Forms;

namespace FennoLix.Warnings
{
    /// <summary>
    /// Numbered questions Q01 to Q09. Unlike the warning and error classes, every method returns
    /// the button the user chose.
    /// </summary>
    public static class Dialogues
    {
        #region Questions

        /// <summary>
        /// isMissing adds two paragraphs warning that existing 'Family members' data will be
        /// cleared on Yes; in both cases the text ends with the continue question. For example,
        /// isMissing false gives just the in-use notice and the question.
        /// </summary>
        public static DialogResult Q01_ChangeClientInfo(string langue, bool isMissing)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Sélectionner un autre client";
                message = "Ce dossier est déjà en cours d'utilisation pour un autre client.\n\n";

             // The extra paragraphs are inserted between the in-use notice and the final question,
             // so the question stays last.
             if (isMissing)
              {
                message += "De plus, il y a déjà des données dans la colonne 'Membre de la famille'.\n\n";
                message += "En sélectionnant 'Oui', les données seront supprimées et la liste déroulante sera mise-à-jour avec les valeurs basées sur votre sélection.\n\n";
              }

              message += "Voulez-vous continuer?";

            }
            else
            {
                capation = "Select Another Client";
                message = "This file is in use by another client.\n\n";

              if (isMissing)
              {
                message += "Also, there is already data in the column 'Family members'.\n\n";
                message += "Selecting 'Yes' will clear the data and populate the drop-down list with values based on your selection.\n\n";
              }

              message += "Do you want to continue?";
            }

            // YesNoCancel lets the caller tell No apart from Cancel. Closing the box with the
            // title bar button or Escape also returns Cancel.
            var btn = MessageBoxButtons.YesNoCancel;
            var icon = MessageBoxIcon.Question;

            return MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Asks whether to save a modified project before a new one is created. Which answer leads
        /// to saving, skipping or stopping is left to the caller.
        /// </summary>
        public static DialogResult Q02_SaveBeforeCreateNewClient(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Créer un nouveau projet";
                message = "Ce projet a été modifié.\n\n";
                message += "Désirez-vous le sauvegarder avant de continuer?";
            }
            else
            {
                capation = "Create New Project";
                message = "This project has been modified.\n\n";
                message += "Do you want to save it before continuing?";
            }

            var btn = MessageBoxButtons.YesNoCancel;
            var icon = MessageBoxIcon.Question;

            return MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Save-before-quit question. It returns Yes, No or Cancel and saves nothing itself.
        /// </summary>
        public static DialogResult Q03_SaveBeforeQuit(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Quitter";
                message = "Le dossier du client actuel a été modifié.\n\n";
                message += "Désirez-vous le sauvegarder avant de quitter?";
            }
            else
            {
                capation = "Quit";
                message = "The current client file has been modified.\n\n";
                message += "Would you like to save it before closing the application?";
            }

            var btn = MessageBoxButtons.YesNoCancel;
            var icon = MessageBoxIcon.Question;

            return MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Asks for confirmation before saving a project with no DT Max client attached. Cancel is
        /// offered as well as Yes and No.
        /// </summary>
        public static DialogResult Q04_SavingWithoutClientInfo(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Sauvegarder un projet";
                message = "Le projet actuel n'est associé à aucun client de DT Max.\n\n";
                message += "Voulez-vous toujours sauvegarder ce projet?";
            }
            else
            {
                capation = "Save Project";
                message = "This project is not associated to any DT Max client.\n\n";
                message += "Are you sure you still want to save this project?";
            }

            var btn = MessageBoxButtons.YesNoCancel;
            var icon = MessageBoxIcon.Question;

            return MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Delete confirmation with YesNo buttons only, so there is no Cancel result; the method
        /// returns Yes or No.
        /// </summary>
        public static DialogResult Q05_WSheet_Deleted(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Supprimer une grille de calcul";
                message = "Êtes-vous certain de vouloir supprimer ce tableau?";
            }
            else
            {
                capation = "Delete Worksheet";
                message = "Are you sure you want to delete this worksheet?";
            }

            var btn = MessageBoxButtons.YesNo;
            var icon = MessageBoxIcon.Question;
            return MessageBox.Show(message, capation, btn, icon);
        }

        public static DialogResult Q06_OpenProject(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Ouvrir un projet";
                message = "Le projet actuel a été modifié.\n\n";
                message += "Désirez-vous sauvegarder ce projet avant d'en ouvrir un autre?";
            }
            else
            {
                capation = "Open a project";
                message = "The current project has been modified.\n\n";
                message += "Do you want to save it before opening another one?";
            }

            var btn = MessageBoxButtons.YesNoCancel;
            var icon = MessageBoxIcon.Question;

            return MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// nombre is inserted as a plain integer; for example, 1500 gives "The database contains
        /// 1500 files.". The French text puts a blank line after the count, while the English uses
        /// a single line break.
        /// </summary>
        public static DialogResult Q07_SearchByName(string langue, int nombre)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Recherche par nom de famille";
                message = string.Format("La base de donnée contient {0} fichiers.\n\n", nombre);
                message += "Cette recherche pourrait prendre plusieurs minutes. Désirez-vous poursuivre la recherche ?";
            }
            else
            {
                capation = "Search by last name";
                message = string.Format("The database contains {0} files.\n", nombre);
                message += "The search could take several minutes. Do you want to continue?";
            }

            // With YesNo buttons the search either goes ahead or not; there is no third outcome.
            var btn = MessageBoxButtons.YesNo;
            var icon = MessageBoxIcon.Question;

            return MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Same family-member paragraphs as Q01 with isMissing true, but without the in-use notice
        /// that Q01 puts first.
        /// </summary>
        public static DialogResult Q08_Reset_FamilyMember(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Sélectionner un autre client";
                message = "Il y a déjà des données dans la colonne 'Membre de la famille'.\n\n";
                message += "En sélectionnant 'Oui', les données seront supprimées et la liste déroulante sera mise-à-jour avec les valeurs basées sur votre sélection.\n\n";
                message += "Voulez-vous continuer?";
            }
            else
            {
                capation = "Select Another Client";
                message = "There is already data in the column 'Family members'.\n\n";
                message += "Selecting 'Yes' will clear the data and populate the drop-down list with values based on your selection.\n\n";
                message += "Do you want to continue?";
            }

            var btn = MessageBoxButtons.YesNoCancel;
            var icon = MessageBoxIcon.Question;

            return MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// General save question for a modified client file, with no action named. The YesNoCancel
        /// result is returned unchanged.
        /// </summary>
        public static DialogResult Q09_Save(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Sauvegarde";
                message = "Le dossier du client actuel a été modifié.\n\n";
                message += "Désirez-vous le sauvegarder ?";
            }
            else
            {
                capation = "Save";
                message = "The current client file has been modified.\n\n";
                message += "Would you like to save it?";
            }

            var btn = MessageBoxButtons.YesNoCancel;
            var icon = MessageBoxIcon.Question;

            return MessageBox.Show(message, capation, btn, icon);
        }
        #endregion

    }
}

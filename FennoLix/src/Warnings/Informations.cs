/*
 * Shows bilingual information boxes with an OK button and the asterisk (information) icon. Each
 * method chooses French when langue equals "F" and English otherwise, and returns nothing. The
 * methods are independent and keep no state.
 */
using System.Windows.Forms;

namespace FennoLix.Warnings
{
    public static class Informations
    {
        #region Informations

        /// <summary>
        /// info follows a blank line after the success sentence, so any export details the caller
        /// passes appear beneath it. A null info adds nothing.
        /// </summary>
        public static void I01_Export_Successfull(string langue, string info)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Exporter les données vers DT Max";
                message = "Les données ont été exportées avec succès!\n\n";
                message += info;
            }
            else
            {
                capation = "Export to DT Max";
                message = "The data has been exported successfully!\n\n";
                message +=  info;
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Asterisk;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Fixed text telling the user to connect to the client's DT Max database and press 'Get
        /// family members' to fill in the first names.
        /// </summary>
        public static void I02_Fill_Family_Members(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Remplir la liste";
                message = "Afin d'ajouter les prénoms, DT Développeur a besoin d'être connecté à la base de données de DT Max associé à ce client.\n\n";
                message += "Appuyez sur le bouton 'Obtenir membres de la famille'\n";

            }
            else
            {
                capation = "Populate list";
                message = "To populate the list with first names, DT Toolkit needs to be connected to a DT Max database associated with this client.\n\n";
                message += "Click on 'Get family members'.";
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Asterisk;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Fixed text refusing to save a project that has not been started. No project is examined
        /// here; only the language is read.
        /// </summary>
        public static void I03_Save_Empty_Project(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Sauvegarde d'un projet vide";
                message = "Impossible de sauvegarder un project non commencé.";
            }
            else
            {
                capation = "Saving empty project";
                message = "Cannot save an empty project.";
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Asterisk;
            MessageBox.Show(message, capation, btn, icon);
        }

        #endregion

    }
}

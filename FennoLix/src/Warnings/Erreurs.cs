/*
 * Shows bilingual error boxes: each method picks French when langue equals "F" and English
 * otherwise, builds a caption and text, and opens a modal MessageBox with OK and the hand (stop)
 * icon. Nothing is returned and no state is shared, so after the box closes the caller decides on
 * its own whether to continue.
 */
using System.Windows.Forms;

namespace FennoLix.Warnings
{
    /// <summary>
    /// Numbered errors E01 to E04. The hand icon sets them apart visually from the exclamation
    /// warnings in Avertissement.
    /// </summary>
    public static class Erreurs
    {
        #region Errors

        /// <summary>
        /// Only shows the registration steps for the DT Max SDK; it runs no command and checks no
        /// registration. The paths are written with doubled backslashes because \\ in a C# string
        /// yields a single backslash.
        /// </summary>
        public static void E01_CannotOpenSDK(string langue)
        {
            string capation;
            string message;


            if (langue == "F")
            {
                capation = "Non enregistré à SDK";
                message = "Afin d'utiliser ce programme, vous devez d'abord vous enregistrer au SDK de votre version de DT Max.\n\n";
                message += "Étape 1 : Ouvrir l'invite de commande en mode administrateur.\n\n";
                message += "Étape 2 : Trouver l'emplacement de DT Max sur votre ordinateur et comme l'exemple ci-dessous : \n\n";
                message += "Pour s'enregistrer : C\\Program files\\DT Max\\dtmaxsdk.exe /register\n\n";
                message += "Pour supprimer l'enregistrement : C\\Program files\\DT Max\\dtmaxsdk.exe /unregister\n\n";
                message += "Un message vous avisera que vous êtes enregistré au SDK.\n\n";
            }
            else
            {
                capation = "Unregistered to SDK";
                message = "To use this program, DT Max Tool Kit needs to be registered to DT Max SDK.\n\n";
                message += "Step 1: Open a command prompt with admin rights\n\n";
                message += "Step 2: Check where your DT Max is inside your computer.\n\n";
                message += "To register : c\\program files\\DT Max\\dtmaxsdk.exe /register\n\n";
                message += "To unregister, navigate to your DT Max installation folder and run the following command:dtmaxsdk.exe /unregister\n\n";
                message += "You should get a message that DTMaxSDK registration was successful.\n\n";
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Hand;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// info is placed right after "the file". The English text adds a period after it, while
        /// the French does not.
        /// </summary>
        public static void E02_CannotOpenDatFile(string langue, string info)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Ouvrir un fichier .dttk";
                message = "Le programme n'a pas été en mesure d'ouvrir le fichier " + info + "\n\n";
                message += "Le fichier est soit corrompu ou illisible\n\n";
            }
            else
            {
                capation = "Open a .dttk file";
                message = "The program cannot open the file " + info + ".\n\n";
                message += "The file might been corrupted or unreadable.";
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Hand;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// info is wrapped in literal double quotes through \" escapes; for example, info 123
        /// appears as "123" in the text.
        /// </summary>
        public static void E03_RequestSinTooMany(string langue, string info)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Recherche de NAS";
                message = "La requête pour trouver tous les NAS avec \"" + info + "\" dépasse la limite permise par SDK.\n\n";
            }
            else
            {
                capation = "Search for SIN";
                message = "The request to find all client with this \"" + info + "\" is too long.\n\n";
            }

            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Hand;
            MessageBox.Show(message, capation, btn, icon);
        }

        /// <summary>
        /// Takes only the language. The text quotes a reentrant call to SetCurrentCellAddressCore,
        /// a DataGridView method, and asks the user to enter the value again.
        /// </summary>
        public static void E04_Invalid_Operation(string langue)
        {
            string capation;
            string message;

            if (langue == "F")
            {
                capation = "Opération invalide";
                message = "Cette opération est invalide parce que c'est le résultat d'une entrée appelant la fonction SetCurrentCellAddressCore.\n\n";
                message += "Entrez de nouveau la date.\n\n";
            }
            else
            {
                capation = "Invalid Operation";
                message = "Operation is not valid because it results in a reentrant call to the SetCurrentCellAddressCore function\n\n";
                message += "Enter the data again.";
            }
            var btn = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Hand;
            MessageBox.Show(message, capation, btn, icon);
        }

        #endregion

    }
}

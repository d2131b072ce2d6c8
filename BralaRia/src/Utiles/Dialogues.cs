/*
 * Shows the editor's folder and save-as dialogs and its save, replace and remove questions, worded
 * in English when Global.PROG_LANGUE is "e" and in French for any other value. The dialogs return
 * the chosen path, or an empty string when cancelled. The message boxes return the DialogResult
 * the caller acts on.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Global = BralaRia.Static.CtlVariables.Global;

namespace BralaRia.Utiles
{
    /// <summary> Questions and file dialogs, in the program's language </summary>
    public static class Dialogues
    {
        /// <summary>
        /// Read at each call, so a change of Global.PROG_LANGUE applies to the next dialog shown.
        /// </summary>
        static bool English => Global.PROG_LANGUE == "e";

        /// <summary> Asks for the folder of the personalized letters; the given one when cancelled </summary>
        public static string Set_Directory_Default_Path(string path)
        {
            string p = Modify_Working_Path(path);
            // Modify_Working_Path gives an empty string on cancel, so cancelling keeps the folder
            // that was passed in rather than clearing it.
            return p == string.Empty ? path : p;
        }

        /// <summary> Asks for the folder of the personalized letters; empty when cancelled </summary>
        public static string Modify_Working_Path(string path)
        {
            using (var d = new FolderBrowserDialog { SelectedPath = path })
            {
                d.Description = English ? "Folder of your personalized client letters" : "Emplacement de vos lettres personnalisées";
                return d.ShowDialog() == DialogResult.OK ? d.SelectedPath : string.Empty;
            }
        }

        /// <summary> Asks where to save the letter; empty when cancelled </summary>
        public static string File_Save_As(string directory, string name, string extension)
        {
            // DefaultExt and the filter need the extension without its dot: ".23E" becomes "23E",
            // so the filter reads "*.23E" and not "*..23E".
            extension = extension.TrimStart('.');
            using (var d = new SaveFileDialog())
            {
                d.InitialDirectory = directory;
                // Only the file name part of name is offered, since the folder comes from
                // InitialDirectory.
                d.FileName = Path.GetFileName(name);
                d.DefaultExt = extension;
                // The second pair of the filter lets the user pick any file.
                d.Filter = (English ? "Client letter" : "Lettre au client") + " (*." + extension + ")|*." + extension + "|*.*|*.*";
                return d.ShowDialog() == DialogResult.OK ? d.FileName : string.Empty;
            }
        }

        public static DialogResult Save_YesNoCancel(string name)
        {
            return English
                ? MessageBox.Show("Save the changes to " + name + "?", "Client letter", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question)
                : MessageBox.Show("Enregistrer les modifications de " + name + " ?", "Lettre au client", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        }

        public static DialogResult Save_Override(string name)
        {
            // No (Button2) is the default button, so pressing Enter does not replace the template.
            return English
                ? MessageBox.Show(name + " is a template of FENLAVIA Max. Replace it?", "Client letter", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2)
                : MessageBox.Show(name + " est un modèle de FENLAVIA Max. Le remplacer ?", "Lettre au client", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
        }

        public static DialogResult Remove_Section_Changed(string title)
        {
            return English
                ? MessageBox.Show("The section \"" + title + "\" was changed. Remove it and lose the changes?", "Client letter", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                : MessageBox.Show("La section « " + title + " » a été modifiée. L'enlever et perdre les modifications ?", "Lettre au client", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}

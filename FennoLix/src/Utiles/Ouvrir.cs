/*
 * Loads a Client from a binary .dttk file picked in an open-file dialog, for the tax year or the
 * year before, picks an .xlsx path, and reads preferences from the XML file at Const.CONFIG. Both
 * client loaders follow the same steps: filter file names by year, start in pref.workingpath when
 * that folder exists, deserialize through Client_Binder, then save the chosen file's folder back
 * into pref.workingpath for the next dialog.
 */
using FennoLix.Clients;
using FennoLix.Gestion;
using FennoLix.Warnings;

using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace FennoLix.Utiles
{
    public static class Ouvrir
    {
        /// <summary>
        /// Returns null only when the dialog is cancelled. If deserialization fails, the error is
        /// shown and a new empty Client is returned instead.
        /// </summary>
        public static Client Open_Client(Prefs pref)
        {
            Client client = new Client();
            // The filter keeps files whose names end with the tax year, e.g. "*2021.dttk" for
            // 2021.
            string extension = "*" + pref.taxyear.ToString() + ".dttk";
            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = pref.taxyear.ToString() + " - dttk | " + extension
            };
            if (pref.workingpath != string.Empty && Directory.Exists(pref.workingpath)) 
                dialog.InitialDirectory = pref.workingpath;

            DialogResult dresult = dialog.ShowDialog();
            if (dresult == DialogResult.OK || dresult == DialogResult.Yes)
            {
                string filename = dialog.FileName;
                FileStream fs = new FileStream(filename, FileMode.Open);
                BinaryFormatter bf = new BinaryFormatter { Binder = new Client_Binder() };
                try
                {
                    client = (Client)bf.Deserialize(fs);
                    // Set_File gets the path only after deserialization succeeds.
                    client.Set_File(filename);
                }
                catch (Exception) 
                {
                    Erreurs.E02_CannotOpenDatFile(pref.program_langue, filename);
                } 
                finally { fs.Close(); }
                if (filename != string.Empty) 
                    pref.workingpath = filename.Remove(filename.LastIndexOf(Path.DirectorySeparatorChar));
                return client;
            }
            return null;
        }

        /// <summary>
        /// Same as Open_Client, but for files of taxyear - 1, such as a 2020 file when taxyear is
        /// 2021.
        /// </summary>
        public static Client Open_Report(Prefs pref)
        {
            Client client = new Client();
            string extension = "*" + (pref.taxyear - 1).ToString() + ".dttk";
            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = (pref.taxyear - 1).ToString() + " - dttk | " + extension
            };
            if (pref.workingpath != string.Empty && Directory.Exists(pref.workingpath)) 
                dialog.InitialDirectory = pref.workingpath;

            DialogResult dresult = dialog.ShowDialog();
            if (dresult == DialogResult.OK || dresult == DialogResult.Yes)
            {
                string filename = dialog.FileName;
                FileStream fs = new FileStream(filename, FileMode.Open);
                BinaryFormatter bf = new BinaryFormatter { Binder = new Client_Binder() };
                try
                {
                    client = (Client)bf.Deserialize(fs);
                    client.Set_File(filename);
                }
                catch (Exception) 
                {
                    Erreurs.E02_CannotOpenDatFile(pref.program_langue, filename);
                } 
                finally { fs.Close(); }
                if (filename != string.Empty) 
                    pref.workingpath = filename.Remove(filename.LastIndexOf(Path.DirectorySeparatorChar));
                return client;
           }
           return null;
        }

        /// <summary>
        /// Returns the chosen .xlsx path, or an empty string when the dialog is cancelled.
        /// </summary>
        public static string Open_Excel()
        {
            OpenFileDialog d = new OpenFileDialog { Filter = "xlsx | *.xlsx;" };

            DialogResult dresult = d.ShowDialog();
            string filename = string.Empty;
            if (dresult == DialogResult.OK || dresult == DialogResult.Yes) filename = d.FileName;
            return filename;
        }

        /// <summary>
        /// Any read or deserialization failure gives null. A loaded language other than "E" or "F"
        /// is reset to "F", so callers only ever see those two values.
        /// </summary>
        public static Prefs Open_Preferences()
        {
            Prefs pref;
            if (File.Exists(Const.CONFIG))
            {
                pref = new Prefs();
                if (string.IsNullOrEmpty(Const.CONFIG)) return null;
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(Prefs));
                    using (Stream fs = File.Open(Const.CONFIG, FileMode.Open))
                        pref = (Prefs)ser.Deserialize(fs);
                }
                catch (Exception) { pref = null; } 
            }
            else pref = null;

            if (pref != null)
                if (pref.program_langue != "E" && pref.program_langue != "F")
                    pref.program_langue = "F";

            return pref;
        }
    }
}

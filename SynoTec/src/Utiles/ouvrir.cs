/*
 * Loads keyword lists and user preferences from XML. Keyword files are deserialized as
 * List<Keyword>, with any failure giving null. Preferences come from Vars.CONFIG: a file holding
 * "<t4_directory" is read tag by tag through Tools and converted into a Prefs, otherwise it is
 * deserialized directly. A missing or unreadable config gives null, so callers must handle a null
 * Prefs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using SynoTec.Gestion;
using SynoTec.Kw;
using SynoTec.Utiles;

namespace SynoTec.Utiles
{
    /// <summary>
    /// Class to open a file with an output mode
    /// </summary>
    public static class Ouvrir
    {
        /// <summary>
        /// to open a saved xml with serialization
        /// </summary>
        /// <param name="fullpath">the path of the file</param>
        /// <returns></returns>
        public static List<Keyword> Xml_Openkeywords(string fullpath)
        {
            // Any error, such as a missing file or XML that does not match List<Keyword>, is
            // swallowed and null is returned rather than an empty list.
            try
            {
                var mylist = new List<Keyword>();

                var ser = new XmlSerializer(typeof(List<Keyword>));
                using (FileStream fs = new FileStream(fullpath, FileMode.Open, FileAccess.Read))
                {
                    mylist = (List<Keyword>)ser.Deserialize(fs);
                }
                return mylist;
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Open Previous pref if it exist, or the new one
        /// </summary>
        /// <returns></returns>
        public static Prefs Open_Preferences()
        {
            Prefs prefs;
            if (File.Exists(Vars.CONFIG))
               {
                var text = File.ReadAllText(Vars.CONFIG);

                // The older layout is recognised only by "<t4_directory"; for the newer one the
                // file is read again inside Open_Config.
                if (text.Contains("<t4_directory"))
                {
                    prefs = Open_OldPref (text);
                }
                else
                {
                    prefs = Open_Config();
                }
            }
            else
            {
                prefs = null;
            }
            return prefs;
        }

        /// <summary>
        /// Open an old file (prior Update 2.1.0), and convert it to new mode
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private static Prefs Open_OldPref (string text)
        {
            // Numbers that do not parse become 0 rather than raising an error.
            Prefs prefs = new Prefs()
            {
                taxyear = Tools.GetIntFromBetweenTags(text, "<taxyear>", "</taxyear>"),
                module = Tools.GetIntFromBetweenTags(text, "<module>", "</module>"),
                language = Tools.GetCharFromBetweenTags(text, "<language>", "</language>"),
                user = Tools.GetInfoBetweenTags(text, "<user>", "</user>"),
                sdkpswd = Tools.GetInfoBetweenTags(text, "<sdkpswd>", "</sdkpswd>"),
                datapath = Tools.GetInfoBetweenTags(text, "<datapath>", "</datapath>"),
                program_langue = Tools.GetInfoBetweenTags(text, "<program_langue>", "</program_langue>")
            };

            // AdjustPaths runs before the directory slots are written; the single older T4 and
            // RL-1 directories go to index 1 of the federal and Quebec arrays, and groupe is set
            // to 1.
            prefs.AdjustPaths();

            prefs.fed1_directory[1] = Tools.GetInfoBetweenTags(text, "<t4_directory>", "</t4_directory>");
            prefs.que1_directory[1] = Tools.GetInfoBetweenTags(text, "<r1_directory>", "</r1_directory>");
            prefs.groupe = 1;

            return prefs;
        }
        
        /// <summary>
        /// Open the config.xml file with the preferences
        /// </summary>
        /// <returns></returns>
        private static Prefs Open_Config()
        {
            // A failed deserialization replaces this empty Prefs with null; FileMode.Open requires
            // the file to exist already.
            var prefs = new Prefs();
            if (string.IsNullOrEmpty(Vars.CONFIG))
            {
                return null;
            }
            try
            {
                var ser = new XmlSerializer(typeof(Prefs));
                using (Stream reader = File.Open(Vars.CONFIG, FileMode.Open))
                {
                    prefs = (Prefs)ser.Deserialize(reader);
                }
            }
            catch (Exception)
            { prefs = null; }
            return prefs;
        }
    }
}

/*
 * Configuration and search options are carried between the shared CtlVariables.Global state and
 * the public fields of Config and its nested SEARCH. Save copies the global values into the
 * fields, and Open copies them back out. Evenements wires the mode menu items of a DTClientLettre
 * form so that picking one sets the global MODE. Fcts builds letter file names and headers, joins
 * the checked sections of a Modele into one text, writes that text with CRLF line ends, and tests
 * whether a path is a template file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

using System.Windows.Forms;
using System.IO;
using BRINEMEX.Infrastructure.Enums;
using BralaRia.Forms;
using System.Drawing;
using BralaRia.Utiles;
using BralaRia.Keys;
using BralaRia.Static;

namespace BralaRia.Gestion
{
    [Serializable]
    public class Config
    {
        public bool SHOW_RESULTS = false;
        /// <summary>
        /// Default 3 is the same value Mode_Menus_Changed stores for the mAdv menu item.
        /// </summary>
        public int MODE = 3;
        public string DEFAULT_PATH = string.Empty;
        public string PROGRAM_LANGUE = "e";
        public string PRODUIT = "T1";
        public string TAXYEAR = "2023";
        public SEARCH search = new SEARCH();

        public Config() { }
        /// <summary>
        /// Copies the current global values into this object. It must run before these fields are
        /// read, or they keep their defaults or the values from the last load.
        /// </summary>
        public void Save()
        {
            PROGRAM_LANGUE = CtlVariables.Global.PROG_LANGUE;
            TAXYEAR = CtlVariables.Global.TAXYEAR;
            PRODUIT = CtlVariables.Global.PRODUIT;
            MODE = CtlVariables.Global.MODE;
            DEFAULT_PATH = CtlVariables.Global.DEFAULT_PATH;
            SHOW_RESULTS = CtlVariables.Global.SHOW_RESULTS;
            // The nested search settings are refreshed in the same call, so one Save covers both
            // objects.
            search.Save();
        }
        public void Open()
        {
            // A StartupLang of English or French overrides the stored language. Any other value
            // keeps the PROGRAM_LANGUE that was loaded into this object.
            if (CtlVariables.Global.StartupLang == LanguageEnum.English)
                CtlVariables.Global.PROG_LANGUE = "e";
            else if (CtlVariables.Global.StartupLang == LanguageEnum.French)
                CtlVariables.Global.PROG_LANGUE = "f";
            else
                CtlVariables.Global.PROG_LANGUE = this.PROGRAM_LANGUE;

            CtlVariables.Global.PRODUIT = this.PRODUIT;
            CtlVariables.Global.TAXYEAR = this.TAXYEAR;
            CtlVariables.Global.MODE = this.MODE;
            CtlVariables.Global.DEFAULT_PATH = this.DEFAULT_PATH;
            CtlVariables.Global.SHOW_RESULTS = this.SHOW_RESULTS;
            search.Open();
        }

    }

    [Serializable]
    public class SEARCH
    {
        public bool SEARCH_UP = false;
        public bool SEARCH_WORDONLY = false;
        public bool SEARCH_CASSE = false;
        public List<string> LIST_FIND = new List<string>();
        public List<string> LIST_REPLACE = new List<string>();

        public void Save()
        {
            SEARCH_UP = CtlVariables.Global.SEARCH_UP;
            SEARCH_WORDONLY = CtlVariables.Global.SEARCH_WORDONLY;
            SEARCH_CASSE = CtlVariables.Global.SEARCH_CASSE;
            // The list references are shared, not copied: after Save, later edits to the global
            // find and replace lists also show up in this object.
            LIST_FIND = CtlVariables.Global.LIST_FIND;
            LIST_REPLACE = CtlVariables.Global.LIST_REPLACE;
        }
        public void Open()
        {
            CtlVariables.Global.SEARCH_UP = SEARCH_UP;
            CtlVariables.Global.SEARCH_WORDONLY = SEARCH_WORDONLY;
            CtlVariables.Global.SEARCH_CASSE = SEARCH_CASSE;
            CtlVariables.Global.LIST_FIND = LIST_FIND;
            CtlVariables.Global.LIST_REPLACE = LIST_REPLACE;
        }
    }

    internal class Evenements
    {
        /// <summary>
        /// The form whose mode menu items and check marks these handlers update.
        /// </summary>
        readonly DTClientLettre f;
        readonly Color vert = Color.DarkGreen;
        readonly Color gris = Color.Gray;
        public Evenements(DTClientLettre lettre)
        {
            f = lettre;
            // Handlers are attached as soon as the object is built, so constructing it is all the
            // wiring needed.
            Add_Evenements();
        }

        void Add_Evenements()
        {
            f.mModeBas.Click += Mode_Menus_Changed;
            f.mModeInt.Click += Mode_Menus_Changed;
            f.mModeAdv.Click += Mode_Menus_Changed;
        }
        /// <summary>
        /// Clears all three menu checks, then picks MODE from the toolbar button name. A name that
        /// matches none of the three leaves MODE unchanged and every item unchecked.
        /// </summary>
        void Mode_Buttons_Changed(object sender, EventArgs e)
        {
            var btn = (ToolStripButton)sender;
            f.mModeAdv.Checked = false;
            f.mModeBas.Checked = false;
            f.mModeInt.Checked = false;
            string name = btn.Name;
            if (name == "btnToolBasic")
            {
                CtlVariables.Global.MODE = 1;
                f.mModeBas.Checked = true;
            }
            else if (name == "btnToolInter")
            {
                CtlVariables.Global.MODE = 2;
                f.mModeAdv.Checked = true;
            }
            else if (name== "btnToolAvanc")
            {
                CtlVariables.Global.MODE = 3;
                f.mModeAdv.Checked = true;
            }

        }
        /// <summary>
        /// Shared by the three mode menu items. Unchecking all of them and then checking the sender
        /// leaves exactly one checked. The item name then maps to MODE 1, 2 or 3.
        /// </summary>
        void Mode_Menus_Changed(object sender, EventArgs e)
        {
            var menu = (ToolStripMenuItem)sender;
            f.mModeAdv.Checked = false;
            f.mModeBas.Checked = false;
            f.mModeInt.Checked = false;
            menu.Checked = true;
            string name = menu.Name;
            if (name == "mModeBas")
            {
                CtlVariables.Global.MODE = 1;
            }

            else if (name == "mModeInt")
            {
                CtlVariables.Global.MODE = 2;
            }
            else if (name == "mModeAdv")
            {
                CtlVariables.Global.MODE = 3;
            }

        }
    }

    public class Fcts
    {
        public string Get_New_File_Name(string name, string product, string taxyear)
        {
            // Example: with product "T1", Y the result of Calculs.Get_Year_Last_Two_Digits, and a
            // name ending in "e" or "E", the result is "DT1LET." + Y + "E". Any other ending gives
            // "F".
            string newfile = "D" + product + "LET." + Calculs.Get_Year_Last_Two_Digits(taxyear);
            if (name.ToLower().EndsWith("e"))
                newfile += "E";
            else
                newfile += "F";
            return newfile;
        }
        /// <summary>
        /// Walks the sections in list order and keeps only the checked ones. An edited paragraph is
        /// used when it is non-empty, otherwise the original. No separator is added, and if nothing
        /// is checked the result is empty.
        /// </summary>
        public string Get_Text_From_Model(Modele modele)
        {
            string text = string.Empty;
            foreach (var section in modele.lsection)
            {
                if (section.isCheck)
                {
                    if (section.Get_New() != string.Empty)
                    {
                        text += section.Get_New();
                    }
                    else
                    {
                        text += section.Get_Old();
                    }
                }
            }
            return text;
        }
        public void Save(string path, string text)
        {
            // FileMode.Create replaces any existing file. The text is encoded as ISO-8859-1 so
            // each character becomes one byte.
            using (FileStream fileStream = new FileStream(path, FileMode.Create))
            using (BinaryWriter bnWriter = new BinaryWriter(fileStream, Encoding.GetEncoding("ISO-8859-1")))
            {
                Byte[] rnpair;
                Byte[] txtBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(text);
                rnpair = new Byte[2] { 13, 10 };
                int start = 0;
                int index;

                do
                {
                    // Example "a\nb\r\nc": the LF at 1 has 'a' before it, so "a" and then CR LF
                    // are written and start becomes 2. The LF at 5 follows a CR, so "b\r\n" (5-2+1
                    // bytes) is copied as is. No LF remains, so the tail "c" is written after the
                    // loop.
                    index = Array.IndexOf(txtBytes, (byte)10, start);
                    if (index >= 0)
                    {
                        // The index > 0 test stops a read before the array when the text begins
                        // with LF.
                        if ((index > 0) && (txtBytes[index - 1] == 13))
                        {
                            bnWriter.Write(txtBytes, start, index - start + 1);
                        }
                        else
                        {
                            bnWriter.Write(txtBytes, start, index - start);
                            bnWriter.Write(rnpair);
                        }
                        start = index + 1;
                    }
                }
                while (index >= 0);
                // Bytes after the last LF are written here, because the loop copies only up to
                // each LF it finds.
                if (start < txtBytes.Length)
                    bnWriter.Write(txtBytes, start, txtBytes.Length - start);
                bnWriter.Close();
            }
        }
        /// <summary>
        /// Lists every file under Template_Path, including subfolders, that ends in "." + Y + "e"
        /// or "." + Y + "f". It returns true only when fullpath equals one of those entries as an
        /// exact, case-sensitive string.
        /// </summary>
        public bool Is_File_Is_Template(string taxyear, string fullpath)
        {
            string year = Calculs.Get_Year_Last_Two_Digits(taxyear);
            string ext1 = "." + year + "e", ext2 = "." + year + "f";
            var files = Directory.GetFiles(CtlVariables.FilesAndPath.Template_Path, "*.*", SearchOption.AllDirectories);
            var file = Array.FindAll(files, (x) => x.EndsWith(ext1) || x.EndsWith(ext2));
            if (Array.Exists(file, (x) => x == fullpath))
            {
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// The ANSI line and the "Remember:" wording matter to Modele.Create_Section_Default, which
        /// uses them to find the header section and to choose its English title. Only the menu name
        /// "mNewE" gives English text; every other name gives French. The last four lines are
        /// margin directives.
        /// </summary>
        public string Create_New_Header(string menu_name, string product, string taxyear)
        {
            string year = Calculs.Get_Year_Last_Two_Digits(taxyear);
            string header = "%*ANSI do not alter or remove this line/ne pas changer ou enlever cette ligne " + product + " " + taxyear + "\n";
            if (menu_name == "mNewE")
            {
                header += "%*    Remember:  Save any changes in D" + product + "LET." + year + "E not D" + product + "WLET." + year + "E\n";
            }
            else
            {
                header += "%*    Note :  Sauvegarder les changements dans D" + product + "LET." + year + "F et non D" + product + "WLET." + year + "F\n";
            }
            header += "%TM .75" + "\n";
            header += "%BM .75" + "\n";
            header += "%LM 1.0" + "\n";
            header += "%RM 1.0" + "\n";
            header += "\n";
            return header;
        }
    }
}

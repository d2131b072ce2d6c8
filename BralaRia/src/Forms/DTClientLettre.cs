/*
 * Edits client letter templates in a rich text box. At load it reads preferences, the list of tax
 * years, the sample names for both languages and the variable groups, then builds the tax year and
 * template menus. Opening a template, a new letter or a saved file builds a Modele from the file
 * content. The model's section list drives the section tree, and the editor text is regenerated
 * from the model whenever a section is ticked or unticked. The doc field tracks the file path and
 * the title with its unsaved star, and gr holds the variable group for the current product, year
 * and language, which feeds the variable tree and the hover tips. Load order matters: the tax year
 * menu must exist before Set_Prefs checks an item in it, the template items before
 * Populate_Menus_Templates relabels them, and m_del before Set_Langue writes its text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using Microsoft.Win32;
using BRINEMEX.Infrastructure.Enums;
using BralaRia.Search;
using System.Configuration;
using BralaRia.Keys;
using BralaRia.Doc;
using BralaRia.Utiles;
using BralaRia.Static;
using BralaRia.Gestion;

namespace BralaRia.Forms
{
    public partial class DTClientLettre : Form
    {
        #region Variables

        /// <summary>
        /// Picks which sample list fills the sample combo box. Callers choose FR when the
        /// document's extension contains an F after upper-casing, and EN otherwise.
        /// </summary>
        public enum Language
        {
            /// <summary> English language </summary>
            EN,
            /// <summary> French Language </summary>
            FR
        }

        /// <summary> Iteratif Functions </summary>
        public Config config;
        /// <summary>
        /// The search and replace window. When it has been closed and disposed, the handlers below
        /// replace it with a new instance, so code must read this field each time it needs the
        /// window.
        /// </summary>
        public Fsearch fsearch;

        /// <summary> Class that updates the datas of the environment </summary>
        private readonly Creation creation;

        /// <summary>
        /// Helper used to rebuild letter text from the model, build new file names, write files and
        /// tell whether a path is a template for the current year.
        /// </summary>
        private readonly Fcts fcts;

        /// <summary> Menu Of Template tax years Menu item </summary>
        private ToolStripMenuItem[] mYears;

        /// <summary> Menu Of Template models Menu item </summary>
        private ToolStripMenuItem[] mModel = new ToolStripMenuItem[50];

        private readonly Evenements evenement;
        /// <summary>
        /// file_info shows the file name or full path over lblFile. curtip shows field help while
        /// the mouse moves over rtb1.
        /// </summary>
        private ToolTip file_info, curtip;

        ///<summary> List of Modele. Modele is a session document </summary>
        private Modele modele;
        /// <summary>
        /// Starts as a default Document and is replaced on every open. The New and Open handlers
        /// treat a "*" in its Pagetitle, together with non-empty text, as unsaved changes.
        /// </summary>
        public Doc.Document doc = new Doc.Document();

        /// <summary>
        /// Every variable group for every year, loaded once in Form_Load. Select_Group picks one by
        /// product, year and language.
        /// </summary>
        private List<Groupe> lGroupes = new List<Groupe>();
        private List<Champ> lChamps = new List<Champ>();
        /// <summary>
        /// Year entries used to build the tax year menu. An entry may contain backslashes, since
        /// only its last segment becomes the menu text.
        /// </summary>
        private List<string> lyears = new List<string>();
        /// <summary>
        /// Rebuilt by Populate_Menus_Templates with the content of each template file that passes
        /// the product filter.
        /// </summary>
        private List<Modele> lModels = new List<Modele>();
        /// <summary>
        /// Sample names for English letters, loaded in Form_Load and shown by
        /// Populate_Sample(Language.EN).
        /// </summary>
        private List<string> lSamplesEN = new List<string>();
        /// <summary>
        /// Sample names for French letters, shown by Populate_Sample(Language.FR).
        /// </summary>
        private List<string> lSamplesFR = new List<string>();
        /// <summary>
        /// Ordered preview page paths. The preview shows the first entry, and Previous/Next find
        /// the current page by comparing the browser's Url.LocalPath with these entries.
        /// </summary>
        private List<string> lpreviewPage = new List<string>();
        /// <summary>
        /// Variable group for the current product, year and language. It is null when none matches,
        /// and then Set_Tree_Variables leaves the tree nodes as they were.
        /// </summary>
        private Groupe gr;

        /// <summary>
        /// Matches of the last variable search, in display order (top node, then its fields, then
        /// their options). listVarIndex cycles through them.
        /// </summary>
        private readonly List<TreeNode> listSearchVarNodes = new List<TreeNode>();
        private readonly Color TreeVarSearchNodeBackColor = Color.LightGreen;
        private readonly Color TreeVarSearchNodeBGDefault = Color.White;
        /// <summary>
        /// Single item of the search results context menu. English and French write its text, so it
        /// must be created before the first Set_Langue.
        /// </summary>
        private ToolStripMenuItem m_del;
        /// <summary>
        /// Position in listSearchVarNodes of the next match to select. It wraps to 0 after the last
        /// match and is reset by TreeVariable_Reset.
        /// </summary>
        private int listVarIndex;

        #endregion

        #region Bodies

        /// <summary>
        /// Construct form, Main program
        /// </summary>
        /// <param name="lang"></param>
        public DTClientLettre(LanguageEnum lang)
        {
            // Designer controls must exist before txtPath, cBoxSample and pSearchVar are used
            // further down.
            InitializeComponent();
            // Copies the startup language into the global settings. A value outside the three
            // cases leaves the global setting untouched.
            switch (lang)
            {
                case LanguageEnum.Français:
                    CtlVariables.Global.StartupLang = LanguageEnum.Français;
                    break;
                case LanguageEnum.English:
                    CtlVariables.Global.StartupLang = LanguageEnum.English;
                    break;
                case default(LanguageEnum):
                    CtlVariables.Global.StartupLang = default(LanguageEnum);
                    break;
            }

            //FENLAVIA Max Path
            RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\LanraNo\FENLAVIA Max\Setup\");
            // OpenSubKey returns null when the key is absent. A missing or empty "Program path"
            // value leaves the resource root as it was.
            if (k != null)
            {
                string dt = (string)k.GetValue("Program path");
                if (!string.IsNullOrEmpty(dt))
                    CtlVariables.Global.DTMAX_PATH = dt;
            }

            //Config Local path from FENLAVIA RESSOURCE PATH
            var dtRessourcePath = ConfigurationManager.AppSettings["ResourcesPath"]; //FENLAVIA Max Ressource Path
            // TryParse leaves isLocal false when the "local" setting is missing or not a boolean.
            var isLocal = false;
            bool.TryParse(ConfigurationManager.AppSettings["local"], out isLocal);//if isLocal is False : Ressource path external

            // Precedence for the resource root: a non-empty ResourcesPath app setting wins.
            // Otherwise, when local is true, the program's own folder is used. Otherwise the
            // registry value, or the earlier global value, stands.
            if (!string.IsNullOrEmpty(dtRessourcePath))
                CtlVariables.Global.DTMAX_PATH = dtRessourcePath;
            else if (isLocal)
            {
                // AddCurrentPath("") yields the program's base directory. Lowercasing it makes the
                // Contains and IndexOf tests below case-insensitive.
                dtRessourcePath = AddCurrentPath("");
                dtRessourcePath = dtRessourcePath.ToLower();
                // Under a "maxv999" folder, the path is cut just before "bralaria". This
                // needs that folder name to appear in the path.
                if (dtRessourcePath.Contains("maxv999"))
                {
                    dtRessourcePath = dtRessourcePath.Substring(0, dtRessourcePath.IndexOf("bralaria"));
                    CtlVariables.Global.DTMAX_PATH = dtRessourcePath;
                }
                // Without the marker folder in the path, the whole lowercased base directory
                // becomes the resource root.
                CtlVariables.Global.DTMAX_PATH = dtRessourcePath;
            }

            // Fsearch and Evenements receive this form. fsearch has to exist before Set_Prefs and
            // Set_Langue call into it during load.
            creation = new Creation(); fcts = new Fcts(); evenement = new Evenements(this); config = new Config(); fsearch = new Fsearch(this);

            // Form_Load does the data loading and menu building. It calls Get_Prefs, which
            // replaces the Config created on the line above.
            Load += new EventHandler(Form_Load);
            // Both tooltips are plain rectangles that show even when the form is not active.
            file_info = new ToolTip { ToolTipIcon = ToolTipIcon.None, IsBalloon = false, ShowAlways = true };
            curtip = new ToolTip { ToolTipIcon = ToolTipIcon.None, IsBalloon = false, ShowAlways = true };
            Visible = true;
            // With no default working path stored, a folder dialog asks for one, and the options
            // menu text box shows the result.
            if (CtlVariables.Global.DEFAULT_PATH == string.Empty)
            {
                CtlVariables.Global.DEFAULT_PATH = Dialogues.Set_Directory_Default_Path(CtlVariables.Global.DEFAULT_PATH);
                txtPath.Text = CtlVariables.Global.DEFAULT_PATH;
            }
            // The extension decides the sample language. For example ".18f" upper-cased is ".18F",
            // which contains F, so French samples are listed; ".18e" gives English.
            if (!string.IsNullOrEmpty(doc.Fullpath) && Path.GetExtension(doc.Fullpath).ToUpper().Contains("F"))
            {
                Populate_Sample(Language.FR);
            }
            else
            {
                Populate_Sample(Language.EN);
            }
            // The variable search panel starts hidden. Form_Load hides it again after building the
            // menus.
            pSearchVar.Visible = false;
        }

        private void Form_Load(object sender, EventArgs e)
        {
            // Preferences are read first, because Set_Prefs below reads product, mode and year
            // from them.
            Get_Prefs();
            // Each year entry later becomes one tax year menu item.
            lyears = Calculs.Get_All_Years();
            lSamplesEN = Calculs.Get_All_Sample(Language.EN);
            lSamplesFR = Calculs.Get_All_Sample(Language.FR);
            // Builds the variable groups for every year at once. Switching year, product or
            // language later only selects among them.
            lGroupes = creation.Get_All(lyears);
            // Year items must exist before Set_Prefs looks for the saved year among them.
            Initialize_Menus_Taxyears();
            // Creates the fixed pool of hidden template items that Populate_Menus_Templates
            // relabels.
            Initialize_Menus_Templates();
            Set_Prefs();
            // Uses lblProduct and lblTaxYear, which Set_Prefs has just filled.
            Populate_Menus_Templates();
            tabRtf.SelectedIndex = 0;
            // Creates m_del, which Set_Langue on the next line relabels.
            Set_Menu_From_Treeview_Search();
            Set_Langue();
            // The editor's first context menu is built with no subject. A double-click in the
            // variable tree later replaces it with one for the chosen subject.
            rtb1.ContextMenuStrip = new Menus(null, CtlVariables.Global.PROG_LANGUE, rtb1).menu;
            Set_Height();
            // Only the T1 product and no mode menu are offered, even though Set_Prefs may have
            // checked T2, T3 or a mode item.
            mT2.Visible = false;
            mT3.Visible = false;
            mMode.Visible = false;
            pSearchVar.Visible = false;
        }

        /// <summary> Set Height </summary>
        private void Set_Height()
        {
            // Fixed pixel heights applied after the designer layout, so these panels and buttons
            // keep the same size whatever the font scaling gives.
            pTop.Height = 40;
            btnFind.Height = 30;
            pSample.Height = 40;
            btnPrevious.Height = 30; btnNext.Height = 30;
            pInfo.Height = 30;
            pSearch.Height = 30;
            // The search text box is moved up to (5, 25) to fit the 50-pixel panel.
            pSearchVar.Height = 50; txtSearchVar.Location = new Point(5, 25);
        }

        /// <summary> Open preferences </summary>
        private void Get_Prefs()
        {
            // Open_Preferences may return null. A fresh Config is used in that case, and Open()
            // runs on whichever instance results.
            config = Utility.Open_Preferences();
            if (config == null)
            {
                config = new Config();
            }
            config.Open();
        }

        /// <summary> Update program </summary>
        private void Set_Prefs()
        {
            //Menus that enable product
            mT1.Checked = false; mT2.Checked = false; mT3.Checked = false;
            // Product from the preferences checks its menu item. Any unknown value falls back to
            // T1 and also writes T1 to the global product.
            switch (config.PRODUIT)
            {
                case "T1":
                    mT1.Checked = true;
                    break;
                case "T2":
                    mT2.Checked = true;
                    break;
                case "T3":
                    mT3.Checked = true;
                    break;
                default:
                    mT1.Checked = true;
                    CtlVariables.Global.PRODUIT = "T1";
                    break;
            }
            //Menus that active an option
            lblProduct.Text = CtlVariables.Global.PRODUIT;
            // The year item whose text equals the global tax year is checked. For example, with
            // items A, B, C and a saved year that is none of them, C (the last array slot) is
            // checked and stored as the current year.
            bool found = false;
            foreach (ToolStripMenuItem y in mYears)
            {
                if (y.Text == CtlVariables.Global.TAXYEAR)
                {
                    y.Checked = true;
                    found = true;
                    break;
                }
            }
            // mYears is in lyears order, while the menu shows the items reversed, so the last slot
            // is the first item on screen.
            if (!found && mYears.Length != 0) { mYears[mYears.Length - 1].Checked = true; CtlVariables.Global.TAXYEAR = mYears[mYears.Length - 1].Text; }
            lblTaxYear.Text = CtlVariables.Global.TAXYEAR;

            // Modes 1, 2 and 3 map to Basic, Intermediate and Advanced. Any other value checks
            // Basic and stores mode 1 globally.
            switch (config.MODE)
            {
                case 1:
                    mModeBas.Checked = true;
                    break;
                case 2:
                    mModeInt.Checked = true;
                    break;
                case 3:
                    mModeAdv.Checked = true;
                    break;
                default:
                    mModeBas.Checked = true;
                    CtlVariables.Global.MODE = 1;
                    break;
            }


            txtPath.Text = CtlVariables.Global.DEFAULT_PATH;
            mShowResult.Checked = CtlVariables.Global.SHOW_RESULTS;
            // With results shown, the splitter is set to half the form's height. Otherwise the
            // results panel is collapsed.
            if (CtlVariables.Global.SHOW_RESULTS)
            {
                splitSearch.Panel2Collapsed = false;
                splitSearch.SplitterDistance = (this.Height / 2);

            }
            else
                splitSearch.Panel2Collapsed = true;

            // The search window re-reads its settings after the globals above are final.
            fsearch.Config();
        }

        /// <summary> Initialize Menu of Templates </summary>
        private void Initialize_Menus_Templates()
        {
            // Creates a fixed pool of 50 hidden items. Populate_Menus_Templates only relabels and
            // shows them, so at most 50 template files can appear. Each click goes to
            // Menu_Open_Template, which treats the item's Text as a file name under the template
            // folder.
            for (int i = 0; i < mModel.Length; i++)
            {
                mModel[i] = new ToolStripMenuItem() { Text = string.Empty, Font = new Font("Segoe UI", 9.8F), Visible = false };
                mTemplate.DropDownItems.Add(mModel[i]);
                mModel[i].Click += new EventHandler(Menu_Open_Template);
            }
        }

        /// <summary> Initialize Taxyears Menu </summary>
        private void Initialize_Menus_Taxyears()
        {
            // One slot per year entry. The loop runs from the last entry to the first, so the menu
            // lists the years in reverse order. A blank entry leaves its slot null and adds no
            // item.
            mYears = new ToolStripMenuItem[lyears.Count];
            for (int i = lyears.Count - 1; i > -1; i--)
            {
                if (lyears[i].Trim() != string.Empty)
                {
                    // Menu text is the last backslash segment, so "x\y\z" shows "z". The item Name
                    // keeps the whole entry.
                    mYears[i] = new ToolStripMenuItem()
                    {
                        Text = lyears[i].Split('\\').Last(),
                        Font = new Font("Segoe UI", 10.8F),
                        Name = "mY" + lyears[i],
                        Size = new Size(138, 30)
                    };
                    // Every year item shares Menus_Taxyear_Click, which reads the clicked item's
                    // text as the new year.
                    mYears[i].Click += new EventHandler(Menus_Taxyear_Click);
                    mTaxYear.DropDownItems.Add(mYears[i]);
                }
            }
        }

        /// <summary> Populate Templates menu </summary>
        private void Populate_Menus_Templates()
        {
            // Template extensions come from the year's last two digits. A year ending in 18 gives
            // ".18e" and ".18f", and EndsWith is case-sensitive, so ".18E" files are not listed.
            string yy = Calculs.Get_Year_Last_Two_Digits(lblTaxYear.Text);
            string ext1 = "." + yy + "e"; //find .18e
            string ext2 = "." + yy + "f"; //find .18f
            // Searches the template folder and every subfolder.
            string[] dirs = Array.FindAll(Directory.GetFiles(Static.CtlVariables.FilesAndPath.Template_Path, "*.*", System.IO.SearchOption.AllDirectories), x => x.EndsWith(ext1) || x.EndsWith(ext2));
            //hide and clean menus
            foreach (ToolStripMenuItem mi in mModel)
            {
                // Every item is blanked and hidden first, so no template from a previous product
                // or year stays listed.
                mi.Visible = false;
                mi.Text = string.Empty;
            }
            lModels.Clear(); string filedirectory = string.Empty; string file = string.Empty;
            // The same index addresses the file list and the menu pool. Files after the 50th are
            // skipped, and a file rejected by the product filter leaves its slot empty and hidden.
            for (int i = 0; i < dirs.Length; i++)
            {
                if (i <= mModel.Length - 1)
                {
                    string shortfile = Path.GetFileName(dirs[i]);
                    filedirectory = Path.GetDirectoryName(dirs[i]);
                    if (shortfile.Trim() != string.Empty)
                    {

                        // Filter on the lowercased file name. T1 accepts names containing neither
                        // "t2" nor "t3", T2 needs "t2", and T3 needs "t3". For example
                        // "dt2wlet.18e" is listed only for T2.
                        switch (lblProduct.Text)
                        {
                            case "T1":
                                if (!shortfile.ToLower().Contains("t2") && !shortfile.ToLower().Contains("t3"))
                                {
                                    mModel[i].Text = shortfile;
                                    file = Path.GetFullPath(dirs[i]);
                                    //Check wether the Doc path Template match with filedirectory
                                    if (file.StartsWith(filedirectory))
                                    {
                                        // Each accepted file is read in full and kept with its
                                        // product in lModels.
                                        lModels.Add(new Modele(shortfile, Utility.Open_File(file), "T1"));
                                    }
                                }
                                break;
                            case "T2":
                                if (shortfile.ToLower().Contains("t2"))
                                {
                                    mModel[i].Text = shortfile;
                                    file = Path.GetFullPath(dirs[i]);
                                    //Check wether the Doc path Template match with filedirectory
                                    if (file.StartsWith(filedirectory))
                                    {
                                        lModels.Add(new Modele(shortfile, Utility.Open_File(file), "T2"));
                                    }
                                };
                                break;
                            case "T3":
                                if (shortfile.ToLower().Contains("t3"))
                                {
                                    mModel[i].Text = shortfile;
                                    file = Path.GetFullPath(dirs[i]);
                                    //Check wether the Doc path Template match with filedirectory
                                    if (file.StartsWith(filedirectory))
                                    {
                                        lModels.Add(new Modele(shortfile, Utility.Open_File(file), "T3"));
                                    }
                                }
                                break;
                        }
                    }
                    // Only slots that received a file name are made visible.
                    if (mModel[i].Text != string.Empty)
                    {
                        mModel[i].Visible = true;
                    }
                }
            }
        }

        /// <summary> Populate Samples </summary>
        /// <param name="language"></param>
        private void Populate_Sample(Language language)
        {
            // Clearing resets the selection. Selecting the first item afterwards raises
            // SelectedIndexChanged, which regenerates the preview only while the preview tab is
            // open.
            cBoxSample.Items.Clear();
            if (language == Language.EN)
                foreach (string s in lSamplesEN)
                {
                    cBoxSample.Items.Add(s);
                }
            else
                foreach (string s in lSamplesFR)
                {
                    cBoxSample.Items.Add(s);
                }
            if (cBoxSample.Items.Count > 0)
                cBoxSample.SelectedIndex = 0;
        }

        /// <summary> Set main menu </summary>
        private void Set_Menu_From_Treeview_Search()
        {
            // The results tree gets a one-item context menu. Its text is set by English or French,
            // and its click clears all results.
            m_del = new ToolStripMenuItem { Name = "Delete" };
            ContextMenuStrip m = new ContextMenuStrip { Font = new Font("Segoe UI", 10.0f, FontStyle.Regular), ShowImageMargin = false };
            m.Items.Add(m_del);
            treeSearch.ContextMenuStrip = m;
            m_del.Click += new EventHandler(Menu_Search_Item_Click);
        }

        #endregion

        #region Wall Menu

        /// <summary> Save preference </summary>
        public void Save_Config()
        {
            // Saves the preferences in two steps: the Config's own Save, then Utility writes it
            // out. Quit and window closing both call this.
            config.Save();
            Utility.Save_Config(config);
        }

        /// <summary> New form </summary>
        private void Menu_New_Click(object sender, EventArgs e)
        {
            // The sender is mNewE or mNewF. Open_New uses the last letter of its Name (E or F) to
            // pick which language template to open.
            ToolStripMenuItem m = (ToolStripMenuItem)sender;
            // Non-empty text with a "*" in the title counts as unsaved work, so the user is asked
            // first.
            if (rtb1.Text != string.Empty && doc.Pagetitle.Contains("*"))
            {
                // Yes saves and returns without opening the new letter, so New must be chosen
                // again. No discards the text and opens. Cancel does nothing.
                switch (Dialogues.Save_YesNoCancel(doc.Filename))
                {
                    case DialogResult.Cancel: break;
                    case DialogResult.Yes: { Menu_Save_Click(sender, e); return; }
                    case DialogResult.No: { Open_New(m); return; }
                }
            }
            else
            {
                Open_New(m);
            }
        }

        /// <summary> Open Template </summary>
        private void Menu_Open_Template(object sender, EventArgs e)
        {
            // Same save prompt as New. The sender is one of the template items, whose Text is the
            // template file name.
            ToolStripMenuItem m = (ToolStripMenuItem)sender;
            if (rtb1.Text != string.Empty && doc.Pagetitle.Contains("*"))
            {
                switch (Dialogues.Save_YesNoCancel(doc.Filename))
                {
                    case DialogResult.Cancel: break;
                    case DialogResult.Yes: { Menu_Save_Click(sender, e); return; }
                    case DialogResult.No: { Open_Template(m); return; }
                }
            }
            else
            {
                Open_Template(m);
            }
        }

        /// <summary> Open file </summary>
        private void Menu_Open_Click(object sender, EventArgs e)
        {
            // Same save prompt as New, then the file picker in OpenFile.
            if (rtb1.Text != string.Empty && doc.Pagetitle.Contains("*"))
            {
                switch (Dialogues.Save_YesNoCancel(doc.Filename))
                {
                    case DialogResult.Cancel: break;
                    case DialogResult.Yes: { Menu_Save_Click(sender, e); return; }
                    case DialogResult.No: { OpenFile(); return; }
                }
            }
            else
            {
                OpenFile();
            }
        }

        /// <summary> Open Template </summary>
        /// <param name="m"></param>
        private void Open_Template(ToolStripMenuItem m)
        {
            // Removing "\r" leaves "\n" line breaks, the form RichTextBox.Text reports. Later
            // Contains checks of stored section text against rtb1.Text depend on both using the
            // same breaks.
            string content = Utility.Open_File(CtlVariables.FilesAndPath.Template_Path + "//" + m.Text).Replace("\r", "");
            if (!string.IsNullOrEmpty(content))
            {
                // Builds the name for the new letter from the template name, product and year.
                string name = fcts.Get_New_File_Name(m.Text, lblProduct.Text, lblTaxYear.Text);
                // The sections of the model are built into the tree before the text is shown,
                // since the text is generated from the same model.
                modele = new Modele(name, content, false);
                Set_Tree_Sections_From_New_File();
                // Letter text is produced from the model, then colored into RTF using the editor's
                // font name.
                rtb1.Rtf = Colorer.Color_Document(fcts.Get_Text_From_Model(modele), rtb1.Font.Name);
                // Setting Rtf above raised TextChanged against the previous doc. The new Document
                // is built from the text actually in the box, and the title is recomputed last
                // with it.
                doc = new Doc.Document(name, rtb1.Text, true);
                file_info.SetToolTip(lblFile, name);
                // The variable tree is rebuilt for the current product, year and language.
                Set_Tree_Variables();
                lblFile.Text = doc.Update_Title(rtb1.Text);
            }
        }

        /// <summary> Save file </summary>
        private void Menu_Save_Click(object sender, EventArgs e)
        {
            //Ensure that rtf is not empty
            if (rtb1.Text != string.Empty)
            {
                // A document with no path is handed to Save As.
                if (doc.Fullpath == string.Empty)
                {
                    Menu_Save_As_Click(sender, e);
                }
                //If it is config file (match with tax year) then verify if don't overide config file
                else if (fcts.Is_File_Is_Template(lblTaxYear.Text, doc.Fullpath))
                {
                    // A path recognised as a template for the current year is written only after
                    // the user confirms overwriting it. Any other answer leaves the file
                    // untouched.
                    if (Dialogues.Save_Override(doc.Filename) == DialogResult.Yes)
                    {
                        // Writes the text to disk, then records it in doc so the title loses its
                        // unsaved mark. The tooltip is reset to the full path.
                        fcts.Save(doc.Fullpath, rtb1.Text);
                        doc.Save(rtb1.Text);
                        lblFile.Text = doc.Pagetitle;
                        file_info.SetToolTip(lblFile, doc.Fullpath);
                        // The extension may differ from before, so the sample list is refilled for
                        // its language.
                        if (!string.IsNullOrEmpty(doc.Fullpath) && Path.GetExtension(doc.Fullpath).ToUpper().Contains("F"))
                        {
                            Populate_Sample(Language.FR);
                        }
                        else
                        {
                            Populate_Sample(Language.EN);
                        }
                    }
                }
                else//Save the file
                {
                    // Ordinary files are written without asking. The steps match the
                    // confirmed-template branch above.
                    fcts.Save(doc.Fullpath, rtb1.Text);
                    doc.Save(rtb1.Text);
                    lblFile.Text = doc.Pagetitle;
                    file_info.SetToolTip(lblFile, doc.Fullpath);
                    if (!string.IsNullOrEmpty(doc.Fullpath) && Path.GetExtension(doc.Fullpath).ToUpper().Contains("F"))
                    {
                        Populate_Sample(Language.FR);
                    }
                    else
                    {
                        Populate_Sample(Language.EN);
                    }
                }
            }
        }

        /// <summary> Save the file with a name </summary>
        private void Menu_Save_As_Click(object sender, EventArgs e)
        {
            if (rtb1.Text != string.Empty)
            {
                // The dialog starts from the full path, or from the bare file name for a document
                // never saved.
                string p = doc.Fullpath;
                if (p == string.Empty) { p = doc.Filename; }
                string s = Dialogues.File_Save_As(CtlVariables.Global.DEFAULT_PATH, p, doc.Extension);
                // A null or empty result means the dialog was cancelled, and nothing is written.
                if (s != null && s != string.Empty)
                {
                    //If it is config file (match with tax year) then verify if don't overide config file
                    if (fcts.Is_File_Is_Template(lblTaxYear.Text, s))
                    {
                        // Overwriting a template for the current year needs confirmation here too.
                        // The name shown is the chosen file's name.
                        if (Dialogues.Save_Override(Path.GetFileName(s)) == DialogResult.Yes)
                        {
                            fcts.Save(s, rtb1.Text);
                            // Save_As moves doc to the new path, so later plain saves write there.
                            doc.Save_As(s, rtb1.Text);
                            lblFile.Text = doc.Pagetitle;
                            file_info.SetToolTip(lblFile, doc.Fullpath);
                            if (!string.IsNullOrEmpty(doc.Fullpath) && Path.GetExtension(doc.Fullpath).ToUpper().Contains("F"))
                            {
                                Populate_Sample(Language.FR);
                            }
                            else
                            {
                                Populate_Sample(Language.EN);
                            }
                        }
                    }

                    //Save the file
                    else
                    {
                        // A target that is not a template is written directly, with the same doc,
                        // title and sample updates as the confirmed branch.
                        fcts.Save(s, rtb1.Text);
                        doc.Save_As(s, rtb1.Text);
                        lblFile.Text = doc.Pagetitle;
                        file_info.SetToolTip(lblFile, doc.Fullpath);
                        if (!string.IsNullOrEmpty(doc.Fullpath) && Path.GetExtension(doc.Fullpath).ToUpper().Contains("F"))
                        {
                            Populate_Sample(Language.FR);
                        }
                        else
                        {
                            Populate_Sample(Language.EN);
                        }
                    }
                }

            }
        }

        /// <summary> Close the form </summary>
        private void Menu_Quit_Click(object sender, EventArgs e)
        {
            // Saves the preferences before exiting. Exit then closes this form, whose closing
            // handler saves them again.
            Save_Config();
            Application.Exit();
        }

        /// <summary> Close the form </summary>
        private void Form_Closing(object sender, FormClosingEventArgs e)
        {
            // Closing the window saves the preferences just as Quit does. Exit's own closing
            // does not call Exit again (Mono's Exit has no guard against that and recurses).
            Save_Config();
            if (e.CloseReason != CloseReason.ApplicationExitCall)
                Application.Exit();
        }
        #endregion

        #region Product Menus

        /// <summary> Change product </summary>
        private void Menus_Product_Click(object sender, EventArgs e)
        {
            // Product items behave as a single choice: all three are unchecked, then the clicked
            // one is checked. The variable tree and the template list depend on the product, so
            // both are rebuilt. The open document is not changed.
            ToolStripMenuItem m = (ToolStripMenuItem)sender;
            mT1.Checked = false; mT2.Checked = false; mT3.Checked = false;
            m.Checked = true;
            lblProduct.Text = m.Text;
            CtlVariables.Global.PRODUIT = m.Text;
            Set_Tree_Variables();
            Populate_Menus_Templates();
        }

        /// <summary> Change Taxyear </summary>
        private void Menus_Taxyear_Click(object sender, EventArgs e)
        {
            // Unchecks every year item, checks the clicked one and makes its text the current
            // year. The variable group and the template extensions both depend on the year, so
            // both are rebuilt.
            ToolStripMenuItem m = (ToolStripMenuItem)sender;
            foreach (ToolStripMenuItem y in mYears)
            {
                y.Checked = false;
            }
            m.Checked = true;
            lblTaxYear.Text = m.Text;
            CtlVariables.Global.TAXYEAR = m.Text;
            Set_Tree_Variables();
            Populate_Menus_Templates();
        }

        /// <summary> Ctrl+F to focus findbox </summary>
        private void Menu_Search_Click(object sender, EventArgs e)
        {
            // Tab 0 of the search window is Find. When the window has been disposed, the caught
            // exception leads to a fresh window on the same tab, which is then shown.
            try
            {
                fsearch.tab.SelectedIndex = 0;
                if (!fsearch.Visible)
                    fsearch.Show(this);
            }
            catch (ObjectDisposedException)
            {
                Reset_Form_Search(0);
                fsearch.Show(this);
            }
        }

        /// <summary> Search Next </summary>
        private void Menu_Search_Next(object sender, EventArgs e)
        {
            try
            {
                // Any exception rebuilds the search window and retries once. A second failure is
                // not caught.
                fsearch.Menu_Search_Next();
            }
            catch (Exception)
            {
                Reset_Form_Search(0);
                fsearch.Menu_Search_Next();
            }
        }

        /// <summary> Search Previous </summary>
        private void Menu_Search_Previous(object sender, EventArgs e)
        {
            try
            {
                fsearch.Menu_Search_Previous();
            }
            catch (Exception)
            {
                Reset_Form_Search(0);
                fsearch.Menu_Search_Previous();
            }
        }

        /// <summary>
        /// Replaces the search window with a new configured one on the requested tab. The old
        /// instance is dropped.
        /// </summary>
        private void Reset_Form_Search(int tabindex)
        {
            fsearch = new Fsearch(this);
            fsearch.Config();
            fsearch.tab.SelectedIndex = tabindex;
        }

        /// <summary> SHowing Advanced Form for replace</summary>
        private void Menu_Replace_Click(object sender, EventArgs e)
        {
            try
            {
                // Tab 1 of the search window is Replace. A disposed window is rebuilt on tab 1.
                fsearch.tab.SelectedIndex = 1;
                if (!fsearch.Visible)
                    fsearch.Show(this);
            }
            catch (ObjectDisposedException)
            {
                Reset_Form_Search(1);
                fsearch.Show(this);
            }
        }

        /// <summary> Changing the Language </summary>
        private void Menu_Langue_Click(object sender, EventArgs e)
        {
            // Toggles between "e" and "f". Any value other than "e" becomes "e".
            if (CtlVariables.Global.PROG_LANGUE == "e")
                CtlVariables.Global.PROG_LANGUE = "f";
            else
                CtlVariables.Global.PROG_LANGUE = "e";
            // Relabels this form and the search window.
            Set_Langue();

            // Variable groups are stored per language, so the tree is rebuilt.
            Set_Tree_Variables();
        }

        #endregion

        #region Open File Menus

        #region OpenFile From the main program
        /// <summary> Verify which file to open </summary>
        /// <param name="m"></param>
        private void Open_New(ToolStripMenuItem m)
        {
            string sfile = string.Empty;
            // Expected template name: "D", the product, "WLET.", the year's two last digits, and
            // the last letter of the menu item's Name. For example mNewF with T1 and a year ending
            // in 18 gives "DT1WLET.18F". It is matched case-insensitively against the listed
            // template items.
            string str = "D" + lblProduct.Text + "WLET." + Calculs.Get_Year_Last_Two_Digits(lblTaxYear.Text) + m.Name.ToUpper().Last().ToString();
            foreach (ToolStripMenuItem mi in mModel)
            {
                if (mi.Text.ToLower() == str.ToLower())
                {
                    sfile = mi.Text;
                    break;
                }
            }
            // When no listed template matches the name, nothing happens and no message is shown.
            if (sfile != string.Empty)
            {
                // Same reading and "\r" removal as Open_Template.
                string content = Utility.Open_File(CtlVariables.FilesAndPath.Template_Path + "//" + sfile).Replace("\r", "");
                if (!string.IsNullOrEmpty(content))
                {
                    modele = new Modele(sfile, content, false);
                    Set_Tree_Sections_From_New_File();
                    rtb1.Rtf = Colorer.Color_Document(fcts.Get_Text_From_Model(modele), rtb1.Font.Name);
                    // The letter is created from the template's own name, with the flag set as in
                    // Open_Template.
                    doc = new Doc.Document(sfile, rtb1.Text, true);
                    file_info.SetToolTip(lblFile, sfile);
                    Set_Tree_Variables();
                    // A new letter has no full path, so the sample language is taken from the file
                    // name's extension.
                    if (!string.IsNullOrEmpty(doc.Filename) && Path.GetExtension(doc.Filename).ToUpper().Contains("F"))
                    {
                        Populate_Sample(Language.FR);
                    }
                    else
                    {
                        Populate_Sample(Language.EN);
                    };
                    lblFile.Text = doc.Update_Title(rtb1.Text);
                }
            }
        }

        /// <summary> Open file </summary>
        private void OpenFile()
        {
            // Asks for a file, with the current tax year passed to the picker.
            string pathtoOpen = Utility.GetFile(lblTaxYear.Text);
            string targetDir = Path.GetDirectoryName(pathtoOpen);
            //Get file name
            if (!string.IsNullOrEmpty(pathtoOpen))
            {
                string content = string.Empty;
                //Check wether the Doc path Template match with targetDurectory
                if (pathtoOpen.StartsWith(targetDir))
                    content = Utility.Open_File(pathtoOpen).Replace("\r", "");
                // An empty or unread file leaves the current document as it is.
                if (!string.IsNullOrEmpty(content))
                {
                    string file = Path.GetFileName(pathtoOpen);
                    modele = new Modele(file, content, false);
                    // Opened files use the open-file section builder instead of the new-file one.
                    Set_Tree_Sections_From_Open_File();
                    rtb1.Rtf = Colorer.Color_Document(fcts.Get_Text_From_Model(modele), rtb1.Font.Name);
                    // Unlike a new letter, the Document here keeps the full path, so a later Save
                    // writes straight back to it.
                    doc = new Doc.Document(pathtoOpen, rtb1.Text);
                    file_info.SetToolTip(lblFile, doc.Fullpath);
                    Set_Tree_Variables();
                    if (!string.IsNullOrEmpty(doc.Fullpath) && Path.GetExtension(doc.Fullpath).ToUpper().Contains("F"))
                    {
                        Populate_Sample(Language.FR);
                    }
                    else
                    {
                        Populate_Sample(Language.EN);
                    }
                    lblFile.Text = doc.Update_Title(rtb1.Text);
                }
            }
        }
        #endregion
        #endregion

        #region Populate and Treeview Menus

        /// <summary> Select group :Variables </summary>
        private void Select_Group()
        {
            // First group whose product matches the label, whose year equals the label as an
            // integer, and whose language equals the program language. It is null when none
            // matches.
            gr = lGroupes.Find(x => x.product == lblProduct.Text && x.taxyear == Calculs.Get_Int(lblTaxYear.Text) && x.language == CtlVariables.Global.PROG_LANGUE);
        }

        /// <summary> Populate variable tree </summary>
        private void Set_Tree_Variables()
        {
            // Clears the search matches first, since they would otherwise point at nodes about to
            // be removed.
            TreeVariable_Reset();
            Select_Group();
            if (gr != null)
            {
                treeVariable.Nodes.Clear();
                // Three levels: subject titles, then each field's display text, then each option's
                // display text. x is the subject just added and y counts its fields, so options
                // land under the right field. For example, options of the third field of the
                // second subject go to Nodes[1].Nodes[2].
                int x = -1; int y = -1;
                foreach (Sujet s in gr.sujets)
                {
                    treeVariable.Nodes.Add(s.titre);
                    x = treeVariable.Nodes.Count - 1;
                    y = 0;
                    foreach (Champ c in s.champs)
                    {
                        treeVariable.Nodes[x].Nodes.Add(c.affichage);
                        foreach (Option o in c.options)
                        {
                            treeVariable.Nodes[x].Nodes[y].Nodes.Add(o.affichage);
                        }
                        y++;
                    }
                }
            }
        }

        /// <summary> Click on the node to show a menu of all variables availables </summary>
        private void Tree_Variable_Mouse_Click(object sender, TreeNodeMouseClickEventArgs e)
        {
            // A node whose text starts with "%" is a field. Its number is cut before any ":" and
            // then before any "=", then trimmed, so "%123 : Name" becomes "%123".
            string search = e.Node.Text;
            if (search.StartsWith("%"))
            {
                if (search.Contains(":"))
                {
                    search = search.Substring(0, search.IndexOf(':'));
                }
                if (search.Contains("="))
                {
                    search = search.Substring(0, search.IndexOf('='));
                }
                search = search.Trim();
                if (search.StartsWith("%"))
                {
                    // The subject containing that field supplies the editor's context menu, built
                    // in the current language.
                    foreach (Sujet s in gr.sujets)
                    {
                        foreach (Champ c in s.champs)
                        {
                            if (c.no == search)
                            {
                                rtb1.ContextMenuStrip = new Menus(s, CtlVariables.Global.PROG_LANGUE, rtb1).menu;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // Any other node is matched against subject titles, ignoring surrounding spaces.
                // When nothing matches, the context menu stays as it was.
                foreach (Sujet s in gr.sujets)
                {
                    if (s.titre.Trim() == search.Trim())
                    {
                        rtb1.ContextMenuStrip = new Menus(s, CtlVariables.Global.PROG_LANGUE, rtb1).menu;
                        break;
                    }
                }
            }
        }

        /// <summary> Reset variables Treeview </summary>
        private void TreeVariable_Reset()
        {
            // Drops the previous matches and restarts the cycle at the first one.
            listSearchVarNodes.Clear();
            listVarIndex = 0;
            // Every node on the three levels gets the default background back, removing the green
            // marks left by the variable search.
            for (int i = 0; i < treeVariable.Nodes.Count; i++)
            {
                TreeNode n1 = treeVariable.Nodes[i];
                n1.BackColor = TreeVarSearchNodeBGDefault;
                for (int j = 0; j < n1.Nodes.Count; j++)
                {
                    TreeNode n2 = n1.Nodes[j];
                    n2.BackColor = TreeVarSearchNodeBGDefault;
                    for (int k = 0; k < n2.Nodes.Count; k++)
                    {
                        TreeNode n3 = n2.Nodes[k];
                        n3.BackColor = TreeVarSearchNodeBGDefault;
                    }
                }
            }
        }

        #endregion

        #region Section Trees

        /// <summary> Sections </summary>
        //New file ==> Show description of complete file
        private void Set_Tree_Sections_From_New_File()
        {
            // Both handlers are detached while the tree is rebuilt, so setting Checked on new
            // nodes does not run the section logic. They are attached again at the end.
            treeSection.AfterCheck -= Tree_Section_After_Check;
            treeSection.NodeMouseClick -= Tree_Selection_Mouse_Click;
            treeSection.BeginUpdate();
            treeSection.Nodes.Clear();
            if (modele != null)
            {
                // Any section with a level above 0 gives an outline tree without checkboxes.
                // Otherwise every section becomes a checkbox node.
                if (modele.lsection.Exists(x => x.level > 0)) // if it is D18FENVFT01
                {
                    Create_Tree_Section_Default();
                }
                else //if it is D18FENVFT20
                {
                    Create_Tree_Section_Mode();
                }
            }
            // Refreshes the labels, including the section count shown above the tree.
            Set_Langue();
            treeSection.EndUpdate();
            treeSection.AfterCheck += Tree_Section_After_Check;
            treeSection.NodeMouseClick += new TreeNodeMouseClickEventHandler(Tree_Selection_Mouse_Click);
        }
        //Opening a file that open by this program ==> Show only section that we are working with
        private void Set_Tree_Sections_From_Open_File()
        {
            // Same rebuild as Set_Tree_Sections_From_New_File, with the section handlers detached
            // during the rebuild.
            treeSection.AfterCheck -= Tree_Section_After_Check;
            treeSection.NodeMouseClick -= Tree_Selection_Mouse_Click;
            treeSection.BeginUpdate();
            treeSection.Nodes.Clear();
            if (modele != null)
            {
                if (modele.lsection.Exists(x => x.level > 0))// if it is D18FENVFT01
                {
                    Create_Tree_Section_Default();
                }
                else //if it is D18FENVFT20
                {
                    Create_Tree_Section_Mode();
                }
            }
            Set_Langue();
            treeSection.EndUpdate();
            treeSection.AfterCheck += Tree_Section_After_Check;
            treeSection.NodeMouseClick += new TreeNodeMouseClickEventHandler(Tree_Selection_Mouse_Click);
        }

        private void Create_Tree_Section_Default()
        {
            // c counts top nodes and enfant counts child nodes across all parents. Both are used
            // only as node keys.
            int c = 0; int enfant = 0;
            treeSection.CheckBoxes = false;
            Font f = new Font(treeSection.Font.Name, treeSection.Font.Size, FontStyle.Bold);
            Color co = Color.DarkRed;
            for (int i = 0; i < modele.lsection.Count; i++)
            {
                Section s = modele.lsection[i];
                if (s.level == 1)
                {
                    // Level 1 sections become bold dark red top nodes. The image key holds the
                    // section's search text, and the selected image key holds the value
                    // Calculs.SetTreeImageIndex returns. Tree_Selection_Mouse_Click reads both
                    // back.
                    treeSection.Nodes.Add(c.ToString(), s.Get_Title(), s.Get_Look(), Calculs.SetTreeImageIndex(treeSection, s.Get_Look()).ToString());
                    treeSection.Nodes[c].ForeColor = co;
                    treeSection.Nodes[c].NodeFont = f;
                    c++;
                }
                else if (s.level == 2)
                {
                    // Level 2 sections go under the latest top node. Sections of other levels are
                    // not shown.
                    treeSection.Nodes[c - 1].Nodes.Add(enfant.ToString(), s.Get_Title(), s.Get_Look(), Calculs.SetTreeImageIndex(treeSection, s.Get_Look()).ToString());
                    enfant++;
                }
            }
        }

        private void Create_Tree_Section_Mode()
        {
            // In this tree every section is a top node, ticked according to its isCheck flag.
            int c = 0;
            // Each section of a tagged template is ticked into the letter or not.
            treeSection.CheckBoxes = true;
            for (int i = 0; i < modele.lsection.Count; i++)
            {
                Section s = modele.lsection[i];
                treeSection.Nodes.Add(c.ToString(), s.Get_Title(), s.Get_Look(), Calculs.SetTreeImageIndex(treeSection, s.Get_Look()).ToString());
                treeSection.Nodes[c].Checked = s.isCheck;
                c++;
            }
        }

        /// <summary> Check the section </summary>
        private void Tree_Section_After_Check(object sender, TreeViewEventArgs e)
        {
            // The node's text and image key identify its section in the model.
            string title = e.Node.Text; string look = e.Node.ImageKey;
            // Edits made in the editor are captured into the model first. Otherwise regenerating
            // the text below would lose them.
            Update_Sections_With_Tag_End();
            // The first node cannot be unticked. Re-ticking it raises this handler again, which
            // then does nothing because the node is checked.
            if (e.Node.Index == 0) { if (!e.Node.Checked) { e.Node.Checked = true; return; } }
            else
            {
                //Search Node in lsection list
                int i = modele.lsection.FindIndex(x => x.Get_Title() == title && x.Get_Look() == look);
                if (i > -1)
                {
                    if (!e.Node.Checked) //going from checked to not checked
                    {
                        //test wether the section is not modify verify if it constains its section not modify
                        string s = modele.lsection[i].Get_Old();
                        // If the section's original text is no longer in the editor, the user
                        // changed it, so removing the section needs confirmation.
                        if (!rtb1.Text.Contains(s))
                        {
                            if (Dialogues.Remove_Section_Changed(title.Trim()) == DialogResult.Yes)
                            {
                                // Yes unticks the section and discards its edited text, then
                                // regenerates the letter. Assigning Text, unlike the Rtf used when
                                // opening, puts in plain text without the coloring.
                                modele.lsection[i].isCheck = e.Node.Checked;
                                modele.lsection[i].Set_New(string.Empty);
                                rtb1.Text = fcts.Get_Text_From_Model(modele);
                                lblFile.Text = doc.Update_Title(rtb1.Text);
                            }
                            else { e.Node.Checked = true; return; }
                        }
                        else//remove new that changed
                        {
                            // An unedited section is simply flagged as unticked and the letter
                            // regenerated.
                            modele.lsection[i].isCheck = e.Node.Checked;
                            rtb1.Text = fcts.Get_Text_From_Model(modele);
                            lblFile.Text = doc.Update_Title(rtb1.Text);
                        }
                    }
                    else //Going from not checked to checked
                    {
                        // Ticking a section flags it back in and regenerates the letter from the
                        // model.
                        modele.lsection[i].isCheck = e.Node.Checked;
                        rtb1.Text = fcts.Get_Text_From_Model(modele);
                        lblFile.Text = doc.Update_Title(rtb1.Text);
                    }
                }
            }
        }

        #endregion

        #region Page of file : Edit and Preview

        /// <summary> Got to the line of the tree (from firt checked </summary>
        private void Tree_Selection_Mouse_Click(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Only acts while the edit tab is showing.
            if (tabRtf.SelectedIndex == 0)
            {
                // The image key holds the text to find. The selected image key holds an occurrence
                // number.
                string look = e.Node.ImageKey;
                int level = Calculs.Get_Int(e.Node.SelectedImageKey);
                if (!string.IsNullOrEmpty(e.Node.ImageKey))
                {
                    int index = 0;
                    if (rtb1.Text.Contains(look) && index < rtb1.Text.Length)
                    {
                        // With an occurrence number above 0, the search starts at that occurrence
                        // (counted from 0). For example, if the text appears at 10, 50 and 90 and
                        // the number is 2, the selection starts at 90. Otherwise the first
                        // occurrence is selected.
                        if (level > 0)
                            index = Get_Index_From_The_Current_Treeview_Node(rtb1.Text, look, level);
                        string cut = rtb1.Text.Substring(index);
                        int i = cut.IndexOf(look);
                        rtb1.Select(i + index, look.Length);
                        index = i + index + look.Length;
                        // Scrolls the selection into view and gives the editor focus so the
                        // selection shows.
                        rtb1.ScrollToCaret();
                        rtb1.Focus();
                    }
                }
            }
        }

        /// <summary> Update (add %*@END) under the concern section (end of the section) </summary>
        private void Update_Sections_With_Tag_End()
        {
            // Checked sections only. Each takes the first tagged piece of the editor text that
            // contains its search text.
            string[] texts = Split_Text_With_Tags();
            for (int j = 0; j < modele.lsection.Count; j++)
            { //Update lsection with %*@END
                Section section = modele.lsection[j];
                if (section.isCheck)
                {
                    int index = Array.FindIndex(texts, x => x.Contains(section.Get_Look()));
                    if (index > -1)
                    {
                        string text = texts[index];
                        //Check wether it is modified
                        if (section.Get_Old() != text)
                        {
                            section.Set_New(text);
                        }
                        else if (section.Get_New() != string.Empty)
                        {
                            section.Set_New(string.Empty);
                        }
                    }
                }
            }
        }

        /// <summary> Identify the section to save to keep the tag %*@END </summary>
        private string[] Split_Text_With_Tags()
        {
            string[] s = new[] { "%*@END" };
            // Splits the editor text at every end tag, then puts the tag back on each piece so the
            // pieces compare equal to the sections' original text. For example "A%*@ENDB" gives
            // "A%*@END" and "B%*@END". The last piece gets the tag even when the text did not end
            // with one.
            string[] sections = rtb1.Text.Split(s, StringSplitOptions.None);
            for (int i = 0; i < sections.Length; i++)
            {
                sections[i] = sections[i] + "%*@END";
            }
            return sections;
        }

        /// <summary>
        /// Joins a file name to the program's base directory. An empty name yields the base
        /// directory itself.
        /// </summary>
        private static string AddCurrentPath(string fileName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }
        #endregion

        #region PreviwRich_Box

        /// <summary> Refreshing the preview </summary>
        private void webPreview_VisibleChanged(object sender, EventArgs e)
        {
            // VisibleChanged fires both when the preview tab is shown and when it is hidden, so
            // this runs both ways. It enables page navigation and switches the left panel to
            // Sections. When generation succeeds, the first preview page is shown.
            using (new WaitCursor())
            {
                btnPrevious.Enabled = true;
                btnNext.Enabled = true;
                tabTree.SelectedIndex = 0;
                if (GenerateClientLetter())
                {
                    webPreview.Navigate(lpreviewPage.First());
                }
            }
        }
        #endregion

        #region Edit_Box

        /// <summary> Find the word in text </summary>
        private void Find_btn_Click(object sender, EventArgs e)
        {
            //make search when on panel Edit mode
            if (tabRtf.SelectedIndex == 0)
            {
                // The search starts after the current selection, so repeated clicks step forward
                // through the text. With no selection it starts at position 1. The match is
                // case-sensitive, and nothing happens after the last match, because the search
                // does not wrap.
                int index = 1;
                if (!string.IsNullOrEmpty(textBoxFind.Text))
                {

                    if (!string.IsNullOrEmpty(rtb1.SelectedText))
                    {
                        index = rtb1.SelectionStart + rtb1.SelectionLength;
                    }
                    if (rtb1.Text.Contains(textBoxFind.Text) && index < rtb1.Text.Length && rtb1.Text.Substring(index).Contains(textBoxFind.Text))
                    {
                        string cut = rtb1.Text.Substring(index);
                        int i = cut.IndexOf(textBoxFind.Text);
                        rtb1.Select(i + index, textBoxFind.Text.Length);
                        index = i + index + textBoxFind.Text.Length;

                        rtb1.Focus();
                    }

                }
            }
        }
        #endregion



        #region HELP
        private void Help_Click(object sender, EventArgs e)
        {
            // Help file path built from the resource root and the language letter, so "e" and "f"
            // select different help files.
            string s = string.Format(@"file://{0}\kb\2023\dtwkb{1}.chm", CtlVariables.Global.DTMAX_PATH, CtlVariables.Global.PROG_LANGUE);
            Help.ShowHelp(this, s);
        }
        #endregion

        #region Preview and Edit Mode Activity
        /// <summary> Preview Mode Activy verify if it's posible </summary>
        private void rtb1_VisibleChanged(object sender, EventArgs e)
        {
            // The editor's visibility changes when the tabs switch. Page navigation only applies
            // to the preview, so it is disabled here.
            btnPrevious.Enabled = false;
            btnNext.Enabled = false;
            // A gray variable tree marks preview mode (set in tabTree_Selecting). Leaving preview
            // restores the normal color, which lets tree_BeforeSelect allow selection again.
            if (SystemColors.GrayText == treeVariable.BackColor)
            {
                treeVariable.BackColor = Color.AntiqueWhite;
                tabTree.ShowToolTips = false;
                if (tabTree.SelectedIndex == 1) { status_msg.Text = "Select a variable then right-click where you would like to make a change in the Client Letter to use the variable."; }
            }
        }

        /// <summary> Verify the mode of the right panel </summary>
        private void tabTree_Selecting(object sender, TabControlCancelEventArgs e)
        {
            // Choosing Variables while the preview is open does not cancel the tab switch. It
            // shows a message in the program language, grays the tree and turns on the tab
            // tooltip, and the gray color then blocks every tree action.
            if (tabRtf.SelectedIndex == 1 && e.TabPageIndex == 1)
            {
                if (CtlVariables.Global.PROG_LANGUE == "e") { status_msg.Text = "Variables are only available in Edit mode"; tabPageVariables.ToolTipText = "Tab disabled in Preview mode"; }
                else { status_msg.Text = "Les variables ne sont disponibles qu'en mode Édition."; tabPageVariables.ToolTipText = "L'onglet est désactivé en mode Aperçu."; }
                treeVariable.BackColor = SystemColors.GrayText;
                tabTree.ShowToolTips = true;
            }
            else
            {
                // In edit mode each tab shows its own instructions in the current language, and
                // the tree's color is restored.
                switch (e.TabPageIndex)
                {
                    case 0: if (CtlVariables.Global.PROG_LANGUE == "e") { status_msg.Text = "1. Choose a suitable scenario. 2. If needed, change the text in the Client Letter or right-click to access formatting and other options. For advanced editing, select ‘Variables’."; }
                        else { status_msg.Text = "1. Choisissez un scénario. 2. Modifiez le texte de la lettre ou cliquez avec le bouton droit de la souris pour accéder aux options de formatage. Pour un mode d'édition avancé, sélectionnez \"Variables\"."; }
                        break;
                    case 1: if (CtlVariables.Global.PROG_LANGUE == "e") { status_msg.Text = "Select a variable then right-click where you would like to make a change in the Client Letter to use the variable."; }
                        else { status_msg.Text = "Sélectionnez une variable, puis cliquez avec le bouton droit de la souris à l'endroit où vous souhaitez effectuer une modification dans la lettre au client afin d'utiliser la variable."; }
                        break;
                    default: status_msg.Text = ""; break;
                }
                treeVariable.BackColor = Color.AntiqueWhite;
                tabTree.ShowToolTips = false;
            }
        }
        /// <summary> Cancel the line select while in preview mode </summary>
        private void tree_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Wired to the variable tree's check, collapse, expand and select events. The gray
            // color set in preview mode cancels each of them.
            if (SystemColors.GrayText == treeVariable.BackColor) { e.Cancel = true; }
        }
        #endregion

        #region Misceleanous calculs
        /// <summary> Get the index of the match occurence starting at 0 </summary>
        private int Get_Index_From_The_Current_Treeview_Node(string text, string look, int index)
        {
            // Records the start of every occurrence, each search beginning one character after the
            // previous match, so overlapping matches count. For example "abab" with "ab" gives [0,
            // 2], and index 1 returns 2. index must be below the occurrence count, or the array
            // access throws.
            int[] ints = new int[Calculs.Count_String(text, look)];
            int j = 0;
            for (int i = 0; i < ints.Length; i++)
            {
                ints[i] = text.IndexOf(look, j);
                j = ints[i] + 1;
            }
            return ints[index];
        }

        /// <summary> Select the string to found </summary>
        public void Highlight_Search(int index, string look)
        {
            // Selects look at index. If the selected text differs, ignoring case, the selection is
            // moved 4 characters later, provided that position is inside the text. For example, a
            // mismatch at 10 selects from 14.
            rtb1.SuspendLayout();
            rtb1.SelectionStart = index;
            rtb1.SelectionLength = look.Length;
            if (rtb1.SelectedText.ToLowerInvariant() != look.ToLowerInvariant())
            {
                if (index + 4 < rtb1.Text.Length)
                {
                    rtb1.SelectionStart = index + 4;
                    rtb1.SelectionLength = look.Length;
                }
            }
            rtb1.ResumeLayout();
            rtb1.ScrollToCaret();
            rtb1.Focus();
        }
        #endregion

        #region Rtb Edit events
        /// <summary> Update title without star </summary>
        private void Edit_Mode_Text_Changed(object sender, EventArgs e)
        {
            // Every edit recomputes the title against the saved text in doc, which adds or removes
            // the unsaved mark.
            lblFile.Text = doc.Update_Title(rtb1.Text);
        }
        #endregion

        #region Default_Path

        /// <summary> Change the defaut path </summary>
        private void Default_Path_Changed(object sender, EventArgs e)
        {
            // The dialog starts from the text box's current path. An empty result keeps the old
            // working path.
            string p = Dialogues.Modify_Working_Path(((ToolStripTextBox)sender).Text);
            if (p != string.Empty)
            {
                CtlVariables.Global.DEFAULT_PATH = p;
                txtPath.Text = CtlVariables.Global.DEFAULT_PATH;
            }
        }
        #endregion

        #region PreviewNav

        /// <summary> Navigating throw sample for the preview </summary>
        private void btnPrevious_Click(object sender, EventArgs e)
        {
            // The current page is located by its local path. For example, with pages [p0, p1, p2],
            // p1 goes to p0 and p0 stays put. A page not in the list gives -1, then -2, so nothing
            // happens.
            if (webPreview.Url != null) //Not null page
            {
                string source = webPreview.Url.LocalPath;
                int i = lpreviewPage.IndexOf(source);
                i = i - 1;
                if (i >= 0 && lpreviewPage.Count() - 1 >= i)
                {
                    webPreview.Navigate(lpreviewPage.ElementAt(i));
                }
            }
        }

        /// <summary> Navigating throw sample for the preview </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            // With pages [p0, p1, p2], p1 goes to p2 and p2 stays put. A page not in the list
            // gives -1 + 1 = 0, so Next shows the first page.
            if (webPreview.Url != null) //Not null page
            {
                string source = webPreview.Url.LocalPath;
                int i = lpreviewPage.IndexOf(source);
                i = i + 1;
                if (lpreviewPage.Count() - 1 >= i)
                {
                    webPreview.Navigate(lpreviewPage.ElementAt(i));
                }
            }
        }

        /// <summary> Change samples for the preview </summary>
        private void cBoxSample_SelectedIndexChanged(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                // Only regenerates while the preview tab is active. In edit mode the new sample is
                // used the next time the preview is opened.
                if (tabRtf.SelectedIndex == 1 && GenerateClientLetter())
                {
                    webPreview.Navigate(lpreviewPage.First());
                }
            }
        }
        #endregion

        #region Show Result and Search File Menu
        /// <summary> Gestion of search panel (show/hide) for the view menu</summary>
        private void Menu_Gestion_Panel_Searching(object sender, EventArgs e)
        {
            // The F8 item and the results panel toggle together. The global setting keeps the
            // state, and Set_Prefs reads it to restore the panel.
            ToolStripMenuItem m = (ToolStripMenuItem)sender;
            if (m.Checked)
            {
                m.Checked = false;
                splitSearch.Panel2Collapsed = true;
            }
            else
            {
                m.Checked = true;
                splitSearch.Panel2Collapsed = false;
            }
            CtlVariables.Global.SHOW_RESULTS = m.Checked;
        }

        /// <summary> Gestion of search panel (show/hide) for the top button </summary>
        private void Button_Gestion_Panel_Searching(object sender, EventArgs e)
        {
            // The X button only hides the panel, and unchecks the menu item and the setting to
            // match.
            splitSearch.Panel2Collapsed = true;
            mShowResult.Checked = false;
            CtlVariables.Global.SHOW_RESULTS = false;
        }

        /// <summary> Gestion of search panel (show/hide) for the top button </summary>
        public void Show_TreeSearch()
        {
            // Opens the results panel and checks the matching menu item and setting. It does
            // nothing when the panel is already open.
            if (splitSearch.Panel2Collapsed)
            {
                mShowResult.Checked = true;
                splitSearch.Panel2Collapsed = false;
                CtlVariables.Global.SHOW_RESULTS = true;
            }
        }

        /// <summary> Delete item and group of search panel </summary>
        private void Menu_Search_Item_Click(object sender, EventArgs e)
        {
            // Clears the results tree and the search window's stored groups together, so
            // double-clicking a node never looks up a group that was removed.
            if (sender.Equals(m_del))
            {
                treeSearch.Nodes.Clear();
                fsearch.LG.Clear();
            }
        }

        /// <summary> Double click on a treeview node </summary>
        private void TreeSearch_Node_Double_Click(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Results have three levels: group, parent, match. Nodes whose names contain "groupe"
            // or "parent" are the upper levels and are ignored. A match node finds its group from
            // the names of its grandparent and parent.
            TreeNode n = treeSearch.SelectedNode;
            if (!n.Name.ToLower().Contains("groupe") && !n.Name.ToLower().Contains("parent"))
            {
                string groupeName = n.Parent.Parent.Name;
                string parentName = n.Parent.Name;
                Groups g = fsearch.LG.Find(x => x.GroupName == groupeName && x.ParentName == parentName);
                // The group remembers which match was chosen. The edit tab is then shown so the
                // highlight is visible.
                g.TreeIndex = n.Index;
                //Set group as current
                tabRtf.SelectedIndex = 0;
                Found f = g.LEF[g.TreeIndex];
                // A group with no expression highlights the match's own expression. Otherwise the
                // group's expression is used, with the match's position.
                if (g.Expression == string.Empty)
                {
                    Highlight_Search(f.index, f.Expression);
                }
                else
                {
                    Highlight_Search(f.index, g.Expression);
                }
            }
        }

        /// <summary> Start Advanced searching </summary>
        private void Button_Advanced_Searching_Click(object sender, EventArgs e)
        {
            try
            {
                // A disposed search window is replaced by a new configured one before showing it.
                fsearch.Show(this);
            }
            catch (ObjectDisposedException)
            {
                fsearch = new Fsearch(this);
                fsearch.Config();
                fsearch.Show(this);
            }
        }
        #endregion

        #region Info

        /// <summary> Open FORM with explanation about the field and the datas </summary>
        private void Mouse_Move(object sender, MouseEventArgs e)
        {
            // The tip appears only when the mouse is exactly over a "%" followed by digits. For
            // example, hovering on the "%" of "%123x" shows help for field "%123". Any other
            // character hides the tip, and empty text does nothing.
            RichTextBox rt = sender as RichTextBox;
            if (rt.Text != string.Empty)
            {
                int index = rt.GetCharIndexFromPosition(e.Location);
                string row = Get_Field_Number(rt.Text, index);
                if (row != string.Empty)
                {
                    Champ c = Get_Champ(row);
                    if (c != null)
                    {
                        // Help text is the field's display text on the first line, followed by one
                        // " - " line per option.
                        string help = c.affichage;
                        help = help.Trim() + "\n";
                        foreach (Option o in c.options)
                        {
                            help += " - " + o.affichage + "\n";
                        }
                        curtip.Show(help.Trim(), rtb1);
                    }
                    else
                    {
                        // Digits that match no field of the current group get an "undefined or not
                        // supported" tip in the program language.
                        if (CtlVariables.Global.PROG_LANGUE == "e")
                            curtip.Show("The field \"%" + row + "\" is undefined or not supported.", rtb1);
                        else
                            curtip.Show("Le champ \"%" + row + "\" est non défini ou non supporté.", rtb1);
                    }
                }
                else
                {
                    curtip.Hide(rtb1);
                }
            }
        }

        /// <summary> Get the field number given by the index mouse position </summary>
        private string Get_Field_Number(string text, int index)
        {
            // Collects the digits that follow a "%" and stops at the first non-digit. A "%"
            // followed by a non-digit, or any other character, returns an empty string.
            string row = string.Empty;
            if (text[index] == '%')
            {
                //selection of all % with its number
                if (index + 1 < text.Length)
                    for (int j = index + 1; j < text.Length; j++)
                    {
                        char c = text[j];
                        if (c >= '0' && c <= '9')
                        {
                            row = row + c.ToString();
                        }
                        else
                        {
                            break;
                        }
                    }
            }
            return row;
        }

        /// <summary> Get the champ of the word </summary>
        private Champ Get_Champ(string word)
        {
            // Returns the first field numbered "%" + word, searching subjects in order. It returns
            // null when none has it.
            foreach (Sujet sujet in gr.sujets)
            {
                int i = sujet.champs.FindIndex(x => x.no == "%" + word);
                if (i > -1)
                {
                    return sujet.champs[i];
                }
            }
            return null;
        }
        #endregion

        #region Language MEthods

        /// <summary> Set the language for the program in form of bug </summary>
        private void Set_Langue()
        {
            // "e" selects English and any other value French. The search window is relabeled in
            // the same language.
            if (CtlVariables.Global.PROG_LANGUE == "e") { English(); }
            else
            {
                French();
            }
            //Child form
            fsearch.Language();
        }

        /// <summary> Set program to english </summary>
        private void English()
        {
            // Relabels every menu, tab, label and button that has visible text.
            Text = "FENLAVIA Client Letter Assistant";
            mFile.Text = "File";
            mNewE.Text = "New Letter - English";
            mNewF.Text = "New Letter - French";
            mTemplate.Text = "Open - Client Letter Template";
            mOpen.Text = "Open";
            mSave.Text = "Save";
            mSaveAs.Text = "Save as...";
            mQuit.Text = "Quit";
            mProduit.Text = "Products";
            mTaxYear.Text = "Tax year";
            mSearch.Text = "Search";
            mFind.Text = "Find...";
            mSearchNext.Text = "Find next";
            mSearchPrevious.Text = "Find previous";
            mReplace.Text = "Replace";
            mShowResult.Text = "Show the results";
            mLangue.Text = "Changer pour le français";
            mPath.Text = "Default Path";
            tabPageEdit.Text = "Edit mode";
            tabPagePreview.Text = "Preview Client letter";
            // Only the "File:" prefix is swapped, keeping the file name that follows it.
            if (lblFile.Text.StartsWith("Fichier :")) { lblFile.Text = lblFile.Text.Replace("Fichier :", "File:"); }
            // With sections loaded, the label counts the model's sections. Otherwise it shows the
            // plain heading.
            if (treeSection.Nodes.Count > 0) { lblSelection.Text = "Selections : " + modele.lsection.Count.ToString() + " topic(s) available"; }
            else { lblSelection.Text = "Selection"; }
            mModeBas.Text = "Basic"; mModeAdv.Text = "Advanced"; mModeInt.Text = "Intermediate";
            btnFind.Text = "Find";
            btnAdvanced.Text = "Advanced search";
            txtPath.ToolTipText = "Double click to update (Personalized client letter path)";
            status_msg.Text = "1. Choose a suitable scenario. 2. If needed, change the text in the Client Letter or right-click to access formatting and other options. For advanced editing, select ‘Variables’.";
            lblSample.Text = "Samples:";
            btnNext.Text = "Next page";
            btnPrevious.Text = "Previous page";
            lblSearch.Text = "Searching...";
            m_del.Text = "Delete";
            lblSearchVar.Text = "Find variable";
            btnVarFind.Text = "Find";
            btnVarNext.Text = "Next";
        }

        /// <summary> Set program to French </summary>
        private void French()
        {
            // Same set of controls as English, in French.
            Text = "FENLAVIA Assistant pour lettre au client";
            mFile.Text = "Fichier";
            mNewE.Text = "Nouvelle lettre - Anglais";
            mNewF.Text = "Nouvelle lettre - Français";
            mOpen.Text = "Ouvrir";
            mTemplate.Text = "Ouvrir - Modèle de lettre au client";
            mSave.Text = "Enregistrer";
            mSaveAs.Text = "Enregistrer sous...";
            mQuit.Text = "Quitter";
            mProduit.Text = "Produits";
            mTaxYear.Text = "Année d'imposition";
            mSearch.Text = "Recherche";
            mFind.Text = "Rechercher...";
            mSearchNext.Text = "Recherche suivant";
            mSearchPrevious.Text = "Recherche précédent";
            mReplace.Text = "Remplacer";
            mShowResult.Text = "Afficher les résultats";
            mLangue.Text = "Switch to English";
            tabPageEdit.Text = "Mode édition";
            tabPagePreview.Text = "Aperçu de la lettre au client";
            // Swaps the English prefix for "Fichier :", keeping the file name.
            if (lblFile.Text.StartsWith("File:")) { lblFile.Text = lblFile.Text.Replace("File:", "Fichier :"); }
            if (treeSection.Nodes.Count > 0) { lblSelection.Text = "Sélections : " + modele.lsection.Count.ToString() + " sujet(s) disponible(s)"; }
            else { lblSelection.Text = "Sélection"; }
            mModeBas.Text = "De base"; mModeAdv.Text = "Avancé"; mModeInt.Text = "Intermédiaire";
            btnFind.Text = "Rechercher";
            btnAdvanced.Text = "Recherche Avancée";
            mPath.Text = "Répertoire par défaut";
            txtPath.ToolTipText = "Double-cliquer pour mettre à jour (Emplacement de vos lettres personnalisées)";
            status_msg.Text = "1. Choisissez un scénario. 2. Modifiez le texte de la lettre ou cliquez avec le bouton droit de la souris pour accéder aux options de formatage. Pour un mode d'édition avancé, sélectionnez \"Variables\".";
            lblSample.Text = "Échantillons :";
            btnNext.Text = "Page suivante";
            btnPrevious.Text = "Page précédente";
            lblSearch.Text = "Recherche...";
            m_del.Text = "Réinitialiser";
            lblSearchVar.Text = "Rechercher variable";
            btnVarFind.Text = "Trouver";
            btnVarNext.Text = "Suivant";
        }
        #endregion

        #region Search Variable
        /// <summary> Find all treenode with specific string in treevariables  </summary>
        private void Button_Search_Var_Find_All_Click(object sender, EventArgs e)
        {
            // Earlier matches and green marks are cleared before a new search. An empty search box
            // only clears them.
            TreeVariable_Reset();
            if (txtSearchVar.Text != string.Empty)
            {
                // The box text is normalised by Calculs before it is compared with each node's
                // text.
                string findvalue = Calculs.Get_Find_For_TreeVariable(txtSearchVar.Text);
                // Parents are tested before their children on all three levels, so matches are
                // listed in display order.
                for (int i = 0; i < treeVariable.Nodes.Count; i++)
                {
                    TreeNode n1 = treeVariable.Nodes[i];
                    Find_Node_In_TreeVar(n1, findvalue);
                    for (int j = 0; j < n1.Nodes.Count; j++)
                    {
                        TreeNode n2 = n1.Nodes[j];
                        Find_Node_In_TreeVar(n2, findvalue);
                        for (int k = 0; k < n2.Nodes.Count; k++)
                        {
                            TreeNode n3 = n2.Nodes[k];
                            Find_Node_In_TreeVar(n3, findvalue);
                        }
                    }
                }
            }
        }

        /// <summary> Add the node that matches to the list of found nodes </summary>
        private void Find_Node_In_TreeVar(TreeNode node, string look)
        {
            // Node text is lowercased and passed through Remove_All_Accents before the Contains
            // test against the normalised search text.
            if (Calculs.Remove_All_Accents(node.Text.ToLowerInvariant()).Contains(look))
            {
                listSearchVarNodes.Add(node);
            }
        }

        /// <summary> Select the node and scroll </summary>
        private void Button_Search_Var_Next_Click(object sender, EventArgs e)
        {
            // Selects the current match, marks it green and advances. After the last match the
            // cycle starts over, and the marks stay until the next reset.
            if (listSearchVarNodes.Count > 0)
            {
                treeVariable.SelectedNode = listSearchVarNodes[listVarIndex];
                treeVariable.SelectedNode.BackColor = TreeVarSearchNodeBackColor;
                listVarIndex++;
                if (listVarIndex >= listSearchVarNodes.Count)
                {
                    listVarIndex = 0;
                }
            }
        }
        #endregion
    }
}

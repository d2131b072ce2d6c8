/*
 * Runs find, count, find-all and replace over the rich text box of the form passed to the
 * constructor, with one tab for finding and one for replacing. Each action reads the term from a
 * combo through Set_Search or Set_Replace, or through Combo_Lost_Focus and the Combo helper. It
 * passes both the document text and the term through find.Clean_Text, then uses the returned
 * positions to move the selection or to build tree results. Direction, case and whole-word options
 * live in Global fields; the twin controls on the two tabs are kept mirrored. Each Message_ method
 * records info_level, so Language can redraw the last message in the other language. Config loads
 * the global settings and lists into the controls; the constructor does not call it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BralaRia.Search;
using Global = BralaRia.Static.CtlVariables.Global;

namespace BralaRia.Forms
{

    /// <summary>
    /// The dialog holds no copy of the document: every action reads f.rtb1.Text again, so edits
    /// made between two presses are always seen.
    /// </summary>
    public class Fsearch : Form
    {
        #region Lancement du Formulaire (MainForm et Initialize)
        /// <summary>
        /// The form given to the constructor; every text, selection, tree, highlight and config
        /// call in this class goes through it.
        /// </summary>
        readonly DTClientLettre f;
        /// <summary>
        /// Built from the same form after the controls exist; Button_Find_All uses it to add the
        /// result nodes.
        /// </summary>
        readonly Arbre arbre;
        
        private readonly Combo combo = new Combo();
        private readonly Find find = new Find();
        
        /// <summary>
        /// Current terms. Combo_Update can rewrite them through its ref parameter. Set_Search and
        /// Set_Replace leave them null when a combo has items but none is selected.
        /// </summary>
        public string search = string.Empty;
        public string replace = string.Empty;
        
        /// <summary>
        /// Result groups for the tree. Button_Find_All clears it and inserts one group at index 0,
        /// so a run leaves only its own group unless other code adds more.
        /// </summary>
        public List<Groups> LG = new List<Groups>();   
        
        /// <summary>
        /// Order matters here. InitializeComponent must run first, because it creates the controls
        /// that the next lines resize. Setting the minimum size equal to the maximum pins the
        /// window at 455 by 225, which replaces the designer's 499 by 330 client size. Language
        /// runs last because it writes control texts and calls Tab_Changed, which reads tab.
        /// </summary>
        public Fsearch(DTClientLettre form)
        {
            this.f = form;

            InitializeComponent();
            this.MaximumSize = new Size(width: 455, height: 225);
            this.MinimumSize = new Size(width: 455, height: 225);
            this.pBottom.Height = 25;
            this.lblInfo.Location = new Point(x: 5, y: 5);


            Initialize_Page_1();
            Initialize_Page_2();

            this.arbre = new Arbre(form);

            Language();

        }

        #endregion
        
        #region Messages

        /// <summary>
        /// Last number of matches found or replaced. Eng and Fra reuse it to rebuild messages 1, 5
        /// and 6 after a language switch; Reset sets it back to 0.
        /// </summary>
        private int counting;
        /// <summary>
        /// Records which message lblInfo last received: 0 means none, and 1 to 6 match Message_01
        /// to Message_06. Each Message_ method sets it; Reset does not clear it.
        /// </summary>
        private int info_level;

        #endregion

        #region Button et Check Events

        /// <summary>
        /// Steps one match in the direction given by Global.SEARCH_UP. Going down, the search
        /// starts at the end of the current selection, so a match that is already highlighted is
        /// skipped: a selection starting at 10 with length 3 searches from 13. When no match is
        /// found, the caret moves to the opposite end and a message is shown, so the next press
        /// wraps around. Nothing happens when the text or the term is empty, or when there are no
        /// matches.
        /// </summary>
        private void Button_Find_Next(object sender, EventArgs e)
        {
            Set_Search(cboFind1);
            string t = find.Clean_Text(f.rtb1.Text);
            string s = find.Clean_Text(search);

            if (!string.IsNullOrEmpty(t) && !string.IsNullOrEmpty(s))
            {
                if (find.Index_Get_Count(t, s) > 0)
                {
                    if (!Global.SEARCH_UP)
                    {
                        // recherche un matche dans le rtb après le début de notre sélection
                        int i = find.Index_Get_Next(t, s, f.rtb1.SelectionStart + f.rtb1.SelectionLength);

                        if (i > -1)
                        {
                            // on en a trouvé un >> on le sélectionne
                            f.Highlight_Search(i, s);
                            lblInfo.Text = string.Empty;
                        }
                        else
                        {
                            // on n'en a pas trouvé >> fin du document >> on repart au début
                            f.rtb1.SelectionStart = 0;
                            f.rtb1.SelectionLength = 0;
                            lblInfo.Text = Message_04_Search_End_Of_File();
                        }
                    }
                    else
                    {
                        // sens de recherche ascendant
                        int i = find.Index_Get_Previous(t, s, f.rtb1.SelectionStart);

                        // Going up, SelectionStart is passed as the limit, so the search looks
                        // before the current selection.
                        if (i > -1)
                        {
                            // on en a trouvé un >> on le sélectionne
                            f.Highlight_Search(i, s);
                            lblInfo.Text = string.Empty;
                        }
                        else
                        {
                            // on n'en a pas trouvé >> début du document >> on repart à la fin
                            f.rtb1.SelectionStart = f.rtb1.Text.Length;
                            f.rtb1.SelectionLength = 0;
                            lblInfo.Text = Message_03_Search_Start_RTF();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Counts the matches of the cleaned term in the cleaned text. The result is stored in
        /// counting so that a language switch can redraw the message.
        /// </summary>
        private void Button_Find_Count(object sender, EventArgs e)
        {
            Set_Search(cboFind1);
            string t = find.Clean_Text(f.rtb1.Text);
            string s = find.Clean_Text(search);

            if (!string.IsNullOrEmpty(t) && !string.IsNullOrEmpty(s))
            {
                counting = find.Index_Get_Count(t, s);
                lblInfo.Text = Message_01_Counting(counting);
            }
        }

        private void Button_Find_All(object sender, EventArgs e)
        {
            Set_Search(cboFind1); // garde-fou
            string t = find.Clean_Text(f.rtb1.Text);
            string s = find.Clean_Text(search);

            if (!string.IsNullOrEmpty(t) && !string.IsNullOrEmpty(s))
            {
                // The tree and LG are emptied first, so each run replaces the previous results
                // instead of adding to them.
                f.treeSearch.Nodes.Clear();
                LG.Clear();

                List<int> list = find.Index_Get_All(t, s);
                // The group receives the raw search term and the full rtb1 text, while its
                // positions come from the cleaned strings.
                var Gr = new Groups(Path: f.doc.Fullpath, rtf: f.rtb1.Text, list, search: search);

                counting = list.Count;

                // Message_05 also sets info_level to 5, but its text goes to the tree title, not
                // to lblInfo.
                string title = Message_05_Search_Main_Title(nombre: counting, expression: search, filename: f.doc.Filename);
                var node = arbre.Add_Groupe(Gr: Gr, titre: title);

                arbre.Add_Parent(node, Gr);

                LG.Insert(0, Gr);
                f.Show_TreeSearch();
            }
        }

        /// <summary>
        /// Hides the dialog instead of closing it, so the same instance and its combo contents are
        /// reused the next time it is shown.
        /// </summary>
        private void Button_Form_Close(object sender, EventArgs e)
        {
            Reset();
            this.Hide();
        }

        /// <summary>
        /// Uses the same stepping and wrap rules as Button_Find_Next, but reads the term from
        /// cboFind2 on the Replace tab.
        /// </summary>
        private void Button_Replace_Next(object sender, EventArgs e)
        {
            Set_Search(cboFind2);
            string t = find.Clean_Text(f.rtb1.Text);
            string s = find.Clean_Text(search);

            if (!string.IsNullOrEmpty(t) && !string.IsNullOrEmpty(s))
            {
                if (find.Index_Get_Count(t, s) > 0)
                {
                    if (!Global.SEARCH_UP)
                    {
                        // sens de recherche descendant
                        int i = find.Index_Get_Next(t, s, f.rtb1.SelectionStart + f.rtb1.SelectionLength);

                        if (i > -1)
                        {
                            // on en  trouvé un >> on le sélectionne
                            f.Highlight_Search(i, s);
                            lblInfo.Text = string.Empty;
                        }
                        else
                        {
                            // on n'en a pas trouvé >> fin du document >> on repart au début
                            f.rtb1.SelectionStart = 0;
                            f.rtb1.SelectionLength = 0;
                            lblInfo.Text = Message_04_Search_End_Of_File();
                        }
                    }
                    else
                    {
                        // sens de recherche ascendant
                        int i = find.Index_Get_Previous(t, s, f.rtb1.SelectionStart);

                        if (i > -1)
                        {
                            // on en a trouvé un >> on le sélectionne
                            f.Highlight_Search(i, s);
                            lblInfo.Text = string.Empty;
                        }
                        else
                        {
                            // on n'en a pas trouvé >> début du document >> on repart à la fin
                            f.rtb1.SelectionStart = f.rtb1.Text.Length;
                            f.rtb1.SelectionLength = 0;
                            lblInfo.Text = Message_03_Search_Start_RTF();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Replaces the current selection only when it equals the search term, then moves on to the
        /// next match.
        /// </summary>
        private void Button_Replace_Cur(object sender, EventArgs e)
        {
            Set_Search(cboFind2);
            Set_Replace();

            // With case matching on, the selection must equal search exactly. Otherwise both sides
            // are lower-cased with the invariant culture, so a selected "Abc" matches a search for
            // "aBC". A selection that differs is left unchanged.
            if (Global.SEARCH_CASSE)
            {
                if (f.rtb1.SelectedText == search)
                {
                    f.rtb1.SelectedText = replace;
                }
            }
            else
            {
                if (f.rtb1.SelectedText.ToLowerInvariant() == search.ToLowerInvariant())
                {
                    f.rtb1.SelectedText = replace;
                }
            }

            // Button_Find_Next reads the term again from cboFind1, not cboFind2, then selects the
            // following match in the current direction.
            Button_Find_Next(null, null);
        }

        /// <summary>
        /// Replaces every match in one pass and reports how many were replaced. It uses the value
        /// already in search and reads only the replacement from its combo.
        /// </summary>
        private void Button_Replace_All(object sender, EventArgs e)
        {
            Set_Replace();
            string t = find.Clean_Text(f.rtb1.Text);
            string s = find.Clean_Text(search);

            if (!string.IsNullOrEmpty(t) && !string.IsNullOrEmpty(s))
            {
                List<int> list = find.Index_Get_All(t, s);

                // Layout is suspended for the whole loop and resumed only after the count is
                // stored.
                f.rtb1.SuspendLayout();

                // Works from the last position back to the first, so each replacement happens
                // after every match still waiting to be replaced. Example: matches at 2 and 10,
                // "ab" replaced by "xyz". Replacing at 10 first leaves 2 valid. Going forward
                // would shift the second match to 11 and the stored 10 would miss it.
                for (int x = list.Count - 1; x > -1; x--)
                {
                    int pos = list[x];
                    f.rtb1.SelectionStart = pos;
                    f.rtb1.SelectionLength = search.Length;
                    f.rtb1.SelectedText = replace;
                }

                counting = list.Count;
                f.rtb1.ResumeLayout();
                lblInfo.Text = Message_06_Replace_Current(search, replace, counting);
            }

        }

        /// <summary>
        /// Stores the text of the combo that lost focus into search or replace. Find terms are
        /// copied to the twin find combo, and the matching Global list is updated.
        /// </summary>
        private void Combo_Lost_Focus(object sender, EventArgs e)
        {
            ComboBox Cbo = (ComboBox)sender;
            // The handler is detached from all three combos while the helpers run, so any
            // LostFocus raised during the update cannot re-enter it. It is attached again at the
            // end.
            cboFind1.LostFocus -= Combo_Lost_Focus;
            cboFind2.LostFocus -= Combo_Lost_Focus;
            cboRepl2.LostFocus -= Combo_Lost_Focus;

            switch (Cbo.Name)
            {
                case "cboFind1":
                    combo.Combo_Update(cboFind1, ref search);
                    combo.Combo_Synchronisation(cboFind1, cboFind2);
                    combo.Combo_Get(cboFind1, Global.LIST_FIND);
                    break;
                case "cboFind2":
                    combo.Combo_Update(cboFind2, ref search);
                    combo.Combo_Synchronisation(cboFind2, cboFind1);
                    combo.Combo_Get(cboFind1, Global.LIST_FIND);
                    break;
                case "cboRepl2":
                    combo.Combo_Update(cboRepl2, ref replace);
                    combo.Combo_Get(cboRepl2, Global.LIST_REPLACE);
                    break;
            }

            cboFind1.LostFocus += Combo_Lost_Focus;
            cboFind2.LostFocus += Combo_Lost_Focus;
            cboRepl2.LostFocus += Combo_Lost_Focus;
        }

        /// <summary>
        /// Keeps both case check boxes in step and copies the state to Global.SEARCH_CASSE. The
        /// handler is detached first, so setting the twin box does not call this method again.
        /// </summary>
        private void Check_Sensitive(object sender, EventArgs e)
        {
            chkCase_1.CheckedChanged -= Check_Sensitive;
            chkCase_2.CheckedChanged -= Check_Sensitive;

            CheckBox chk = (CheckBox)sender;
            chkCase_1.Checked = chk.Checked;
            chkCase_2.Checked = chk.Checked;
            Global.SEARCH_CASSE = chk.Checked;

            chkCase_1.CheckedChanged += Check_Sensitive;
            chkCase_2.CheckedChanged += Check_Sensitive;
        }

        /// <summary>
        /// Same mirroring as Check_Sensitive, for the whole-word boxes and Global.SEARCH_WORDONLY.
        /// </summary>
        private void Check_Wordlonly(object sender, EventArgs e)
        {
            chkWord_1.CheckedChanged -= Check_Wordlonly;
            chkWord_2.CheckedChanged -= Check_Wordlonly;

            CheckBox chk = (CheckBox)sender;
            chkWord_1.Checked = chk.Checked;
            chkWord_2.Checked = chk.Checked;
            Global.SEARCH_WORDONLY = chk.Checked;

            chkWord_1.CheckedChanged += Check_Wordlonly;
            chkWord_2.CheckedChanged += Check_Wordlonly;
        }

        /// <summary>
        /// Clears the status line, calls f.Save_Config, and hides the form.
        /// </summary>
        private void Form_Search_Closing(object sender, FormClosingEventArgs e)
        {
            Reset();
            f.Save_Config();
            this.Visible = false;
        }

        /// <summary>
        /// Runs for every radio whose Checked value flips, including the one being cleared.
        /// SEARCH_UP is set from the sender's name alone, and the sender's Checked value is copied
        /// to its twin on the other tab. All four handlers are detached meanwhile, so these copies
        /// do not recurse.
        /// </summary>
        private void Radio_Click(object sender, EventArgs e)
        {
            RadioButton rad = (sender as RadioButton);

            radioUp1.CheckedChanged -= Radio_Click;
            radioDn1.CheckedChanged -= Radio_Click;
            radioUp2.CheckedChanged -= Radio_Click;
            radioDn2.CheckedChanged -= Radio_Click;

            if (rad.Name == "radioUp1" || rad.Name == "radioUp2")
            {
                Global.SEARCH_UP = true;
                radioUp1.Checked = rad.Checked;
                radioUp2.Checked = rad.Checked;
            }
            else
            {
                Global.SEARCH_UP = false;
                radioDn1.Checked = rad.Checked;
                radioDn2.Checked = rad.Checked;
            }

            radioUp1.CheckedChanged += Radio_Click;
            radioDn1.CheckedChanged += Radio_Click;
            radioUp2.CheckedChanged += Radio_Click;
            radioDn2.CheckedChanged += Radio_Click;
        }

        /// <summary>
        /// Sets the window title for the selected tab. Any language value other than "e" gives the
        /// French title, and tab indexes other than 0 and 1 leave the title unchanged.
        /// </summary>
        private void Tab_Changed(object sender, EventArgs e)
        {

            switch(tab.SelectedIndex)
            {
                case 0:
                if (Global.PROG_LANGUE == "e")
                {
                    this.Text = "Find in file";
                }
                else this.Text = "Rechercher dans le fichier courant";
                break;

                case 1:
                if (Global.PROG_LANGUE == "e")
                {
                    this.Text = "Replace in file";
                }
                else this.Text = "Remplacer dans le fichier courant";
                break;

            }
        }

        #endregion
  

        #region Language and Config
        
        /// <summary>
        /// Writes the English labels. It always sets the Find title, which is why Language calls
        /// Tab_Changed afterwards.
        /// </summary>
        private void Eng() // INTERFACE IN ENGLISH
        {
            this.Text = "Find in file";

            tabPageFind.Text = "Find";
            tabPageReplace.Text = "Replace";

            lblFind1.Text = "Find what :";
            lblFind2.Text = "Find what :";
            lblReplace2.Text = "Replace by:";

            radioUp1.Text = "Up";
            radioDn1.Text = "Down";
            radioUp2.Text = "Up";
            radioDn2.Text = "Down";

            btn_Find_1.Text = "Find Next";
            btn_Find_2.Text = "Find Next";
            btn_Count_1.Text = "Count";
            btn_Replace_2.Text = "Replace";
            btn_Find_Current_1.Text = "Find All in Current Document";
            btn_Rep_Cur_2.Text = "Replace All";
            btn_Close_1.Text = "Close";
            btn_Close_2.Text = "Close";

            chkWord_1.Text = "Match whole word only";
            chkCase_1.Text = "Match case";
            chkWord_2.Text = "Match whole word only";
            chkCase_2.Text = "Match case";

            // Rebuilds the last status message in English from info_level, counting, search and
            // replace. Each rebuild sets info_level again to the same value.
            switch (info_level)
            {
                case 0:
                    lblInfo.Text = "";
                    break;
                case 1:
                    lblInfo.Text = Message_01_Counting(counting);
                    break;
                case 2:
                    lblInfo.Text = Message_02_Search_Not_Found(search);
                    break;
                case 3:
                    lblInfo.Text = Message_03_Search_Start_RTF();
                    break;
                case 4:
                    lblInfo.Text = Message_04_Search_End_Of_File();
                    break;
                case 5:
                    lblInfo.Text = Message_05_Search_Main_Title(counting, search, f.doc.Filename);
                    break;
                case 6:
                    lblInfo.Text = Message_06_Replace_Current(search, replace, counting);
                    break;
            }
        }

        /// <summary>
        /// French counterpart of Eng, with the same redraw of the last message.
        /// </summary>
        private void Fra() // INTERFACE EN FRANCAIS
        {
            this.Text = "Rechercher dans le fichier courant";

            tabPageFind.Text = "Rechercher";
            tabPageReplace.Text = "Remplacer";

            lblFind1.Text = "Recherche :";
            lblFind2.Text = "Recherche :";
            lblReplace2.Text = "Remplacer par :";

            btn_Find_1.Text = "Suivant";
            btn_Find_2.Text = "Suivant";
            btn_Count_1.Text = "Compter";
            btn_Replace_2.Text = "Remplacer";
            btn_Find_Current_1.Text = "Rechercher dans le document actuel";
            btn_Rep_Cur_2.Text = "Remplacer tout";
            btn_Close_1.Text = "Fermer";
            btn_Close_2.Text = "Fermer";

            radioUp1.Text = "Haut";
            radioDn1.Text = "Bas";
            radioUp2.Text = "Haut";
            radioDn2.Text = "Bas";

            chkWord_1.Text = "Mot entier uniquement";
            chkCase_1.Text = "Respecter la casse";
            chkWord_2.Text = "Mot entier uniquement";
            chkCase_2.Text = "Respecter la casse";

            switch (info_level)
            {
                case 0:
                    lblInfo.Text = "";
                    break;
                case 1:
                    lblInfo.Text = Message_01_Counting(counting);
                    break;
                case 2:
                    lblInfo.Text = Message_02_Search_Not_Found(search);
                    break;
                case 3:
                    lblInfo.Text = Message_03_Search_Start_RTF();
                    break;
                case 4:
                    lblInfo.Text = Message_04_Search_End_Of_File();
                    break;
                case 5:
                    lblInfo.Text = Message_05_Search_Main_Title(counting, search, f.doc.Filename);
                    break;
                case 6:
                    lblInfo.Text = Message_06_Replace_Current(search, replace, counting);
                    break;
            }
        }

        /// <summary>
        /// Clears the status text and the count. info_level keeps its value, so a later language
        /// switch can redraw the previous message.
        /// </summary>
        private void Reset()
        {
            lblInfo.Text = string.Empty;
            counting = 0;
        }

        /// <summary>
        /// An empty item list gives an empty string, which makes every caller skip its search. Only
        /// the selected item is read here; typed text reaches search through Combo_Lost_Focus.
        /// </summary>
        private void Set_Search(ComboBox cbo)
        {
            if (cbo.Items.Count > 0)
            {
                var k = cbo.SelectedItem?.ToString();

                if (search != k)
                {
                    search = k;
                }
            }
            else
            {
                search = string.Empty;
            }
        }

        /// <summary>
        /// Follows the same rules as Set_Search, applied to cboRepl2 and replace.
        /// </summary>
        private void Set_Replace()
        {
            if (cboRepl2.Items.Count > 0)
            {
                var r = cboRepl2.SelectedItem?.ToString();

                if (replace != r)
                {
                    replace = r;
                }
            }
            else
            {
                replace = string.Empty;
            }

        }
  

        /// <summary>
        /// Overrides the designer positions and sizes for the Find tab. Buttons stack at x 310, and
        /// the double-height find-all button takes the slot from 55 to 105.
        /// </summary>
        private void Initialize_Page_1()
        {
            this.lblFind1.Location = new Point(x: 3, y: 10);
            this.chkWord_1.Location = new Point(x: 5, y: 75);
            this.chkCase_1.Location = new Point(x: 5, y: 100);

            this.cboFind1.Location = new Point(x: 90, y: 8);
            this.cboFind1.Size = new Size(width: 210, height: 28);

            box.Size = new Size(width: 135, height: 55);
            box.Location = new Point(x: 165, y: 75);

            this.btn_Find_1.Size = new Size(width: 120, height: 25);
            this.btn_Count_1.Size = new Size(width: 120, height: 25);
            this.btn_Find_Current_1.Size = new Size(width: 120, height: 50);
            this.btn_Close_1.Size = new Size(width: 120, height: 25);

            this.btn_Find_1.Location = new Point(x: 310, y: 5);
            this.btn_Count_1.Location = new Point(x: 310, y: 30);
            this.btn_Find_Current_1.Location = new Point(x: 310, y: 55);
            this.btn_Close_1.Location = new Point(x: 310, y: 105);
        }

        /// <summary>
        /// Applies the same layout as the Find tab, with the replace combo added 28 pixels below
        /// the find combo.
        /// </summary>
        private void Initialize_Page_2()
        {
            this.lblFind2.Location = new Point(x: 3, y: 10);
            this.cboFind2.Location = new Point(x: 90, y: 8);
            this.cboFind2.Size = new Size(width: 210, height: 28);


            this.lblReplace2.Location = new Point(x: 3, y: 38);
            this.cboRepl2.Location = new Point(x: 90, y: 36);
            this.cboRepl2.Size = new Size(width: 210, height: 28);



            this.chkWord_2.Location = new Point(x: 5, y: 75);
            this.chkCase_2.Location = new Point(x: 5, y: 100);


            this.box2.Size = new Size(width: 135, height: 55);
            this.box2.Location = new Point(x: 165, y: 75);

            this.btn_Find_2.Size = new Size(width: 120, height: 25);
            this.btn_Replace_2.Size = new Size(width: 120, height: 25);
            this.btn_Rep_Cur_2.Size = new Size(width: 120, height: 50);
            this.btn_Close_2.Size = new Size(width: 120, height: 25);

            this.btn_Find_2.Location = new Point(x: 310, y: 5);
            this.btn_Replace_2.Location = new Point(x: 310, y: 30);
            this.btn_Rep_Cur_2.Location = new Point(x: 310, y: 55);
            this.btn_Close_2.Location = new Point(x: 310, y: 105);
        }        
 
        /// <summary>
        /// Gives French only when PROG_LANGUE is "f"; any other value gives English. A count of 3
        /// gives "Count : 3 occurrences matches.", while 0 or 1 takes the singular.
        /// </summary>
        private string Message_01_Counting(int counting)
        {
            info_level = 1;
            string m1 = "Count : " + counting.ToString();
            string m2 = "Compter :  " + counting.ToString();
            if (counting > 1)
            {
                m1 = m1 + " occurrences matches.";
                m2 = m2 + " éléments trouvés.";
            }
            else
            {
                m1 = m1 + " occurrence match.";
                m2 = m2 + " élément trouvé.";
            }

            return Global.PROG_LANGUE == "f" ? m2 : m1;
        }

        /// <summary>
        /// Follows the same language rule as Message_01: French only for "f".
        /// </summary>
        private string Message_02_Search_Not_Found(string look)
        {
            info_level = 2;
            string m1 = "Search of \"" + look + "\" : 0 occurrence match.";
            string m2 = "Recherche de  \"" + look + "\" : 0 élément trouvé.";

            return Global.PROG_LANGUE == "f" ? m2 : m1;
        }

        /// <summary>
        /// Gives English only when PROG_LANGUE is "e"; any other value gives French.
        /// </summary>
        private string Message_03_Search_Start_RTF()
        {
            info_level = 3;
            string m1 = "Start of file has been reached.";
            string m2 = "Le début du document a été atteint.";

            return Global.PROG_LANGUE == "e" ? m1 : m2;
        }

        private string Message_04_Search_End_Of_File()
        {
            info_level = 4;
            string m1 = "End of file has been reached.";
            string m2 = "La fin du document a été atteinte.";

            return Global.PROG_LANGUE == "e" ? m1 : m2;
        }

        /// <summary>
        /// Takes the plural wording above 1. With 2, "abc" and "x.txt" the English result is:
        /// Search of "abc" (2 found in x.txt.)
        /// </summary>
        private string Message_05_Search_Main_Title(int nombre, string expression, string filename)
        {
            info_level = 5;
            string m1 = "Search of \"" + expression + "\" (" + nombre.ToString() + " ";
            string m2 = "Recherche de \"" + expression + "\" (" + nombre.ToString() + " ";
            if (nombre > 1)
            {
                m1 = m1 + "found in";
                m2 = m2 + "trouvés dans";
            }
            else
            {
                m1 = m1 + "found inside the file";
                m2 = m2 + "trouvé dans le fichier";
            }

            m1 = m1 + " " + filename + ".)";
            m2 = m2 + " " + filename + ".)";

            return Global.PROG_LANGUE == "e" ? m1 : m2;
        }

        /// <summary>
        /// Gives English only for "e". The plural is used above 1, so 0 or 1 gives "occurrence
        /// replaced".
        /// </summary>
        private string Message_06_Replace_Current(string search, string replace, int counting)
        {
            info_level = 6;
            string ret;

            if (Global.PROG_LANGUE == "e")
            {
                ret = "Replace of \"" + search + "\" by \"" + replace + "\" : " + counting.ToString();
                if (counting > 1)
                {
                    ret += " occurrences replaced";
                }
                else
                {
                    ret += " occurrence replaced";
                }
            }
            else
            {
                ret = "Remplacement de \"" + search + "\" par \"" + replace + "\" : " + counting.ToString();
                if (counting > 1)
                {
                    ret += " éléments remplacés";
                }
                else
                {
                    ret += " élément remplacé";
                }
            }

            return ret;
        }

        #endregion

        #region Page 0 Traductions & Routines Publics

        /// <summary>
        /// Picks the English or French texts, then calls Tab_Changed so the title matches the tab
        /// currently shown.
        /// </summary>
        public void Language()
        {
            if (Global.PROG_LANGUE == "e")
            {
                Eng();
            }
            else
            {
                Fra();
            }

            Tab_Changed(null, null); // change le titre du form au cas où
        }

        /// <summary>
        /// Loads the global direction, option flags and term lists into the controls. Setting a
        /// radio or chkCase_1 or chkWord_1 fires the mirroring handlers when the value changes,
        /// which updates the twin controls.
        /// </summary>
        public void Config()
        {
            if (Global.SEARCH_UP)
            {
                this.radioUp1.Checked = true;
                this.radioUp2.Checked = true;
            }
            else
            {
                this.radioDn1.Checked = true;
                this.radioDn2.Checked = true;
            }

            this.chkCase_1.Checked = Global.SEARCH_CASSE;
            this.chkWord_1.Checked = Global.SEARCH_WORDONLY;

            // LostFocus is detached while the combos are refilled, so Combo_Lost_Focus cannot run
            // on half-filled lists.
            cboFind1.LostFocus -= Combo_Lost_Focus;
            cboFind2.LostFocus -= Combo_Lost_Focus;
            cboRepl2.LostFocus -= Combo_Lost_Focus;

            combo.Combo_Set(cboFind1, Global.LIST_FIND);
            combo.Combo_Set(cboFind2, Global.LIST_FIND);
            combo.Combo_Set(cboRepl2, Global.LIST_REPLACE);

            // Both find combos are filled from Global.LIST_FIND, so cboFind2 is assumed to hold at
            // least as many items as cboFind1.
            if (cboFind1.Items.Count > 0 )
            {
                cboFind1.SelectedIndex = 0;
                cboFind2.SelectedIndex = 0;
            }
            if (cboRepl2.Items.Count > 0)
            {
                cboRepl2.SelectedIndex = 0;
            }

            cboRepl2.LostFocus += Combo_Lost_Focus;
            cboFind1.LostFocus += Combo_Lost_Focus;
            cboFind2.LostFocus += Combo_Lost_Focus;
        }

        /// <summary>
        /// Always searches downward, whatever SEARCH_UP holds. When nothing follows the selection,
        /// it silently tries again from index 0 and shows no message.
        /// </summary>
        public void Menu_Search_Next()
        {
            Set_Search(cboFind1);

            string t = find.Clean_Text(f.rtb1.Text);
            string s = find.Clean_Text(search);

            if (!string.IsNullOrEmpty(t) && !string.IsNullOrEmpty(s))
            {
                if (find.Index_Get_Count(t, s) > 0)
                {
                    int i = find.Index_Get_Next(t, s, f.rtb1.SelectionStart + f.rtb1.SelectionLength);

                    if (i > -1)
                    {
                        // on a bien trouvé un match dans la suite du RTB
                        f.Highlight_Search(i, s);
                    }
                    else
                    {
                        // on en a pas trouvé un >> on recommence au début
                        i = find.Index_Get_Next(t, s, 0);

                        if (i > -1)
                        {
                            // cette fois ci on en a bien trouvé un au début
                            f.Highlight_Search(i, s);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Always searches upward from the start of the selection. When nothing lies before it, it
        /// tries again from the end of the text without a message.
        /// </summary>
        public void Menu_Search_Previous()
        {
            Set_Search(cboFind1);
            string t = find.Clean_Text(f.rtb1.Text);
            string s = find.Clean_Text(search);

            if (!string.IsNullOrEmpty(t) && !string.IsNullOrEmpty(s))
            {
                if (find.Index_Get_Count(t, s) > 0)
                {
                    // à partir du début de la sélection en cours on va revenir en arrière
                    // dans le RTB.

                    int i = find.Index_Get_Previous(t, s, f.rtb1.SelectionStart);

                    if (i > -1)
                    {
                        // on a bien trouvé un match avant la sélection
                        f.Highlight_Search(i, s);
                    }
                    else
                    {
                        // on en a pas trouvé un >> on recommence à la fin
                        i = find.Index_Get_Previous(t, s, f.rtb1.Text.Length);

                        if (i > -1)
                        {
                            // cette fois ci on en a bien trouvé un à la fin
                            f.Highlight_Search(i, s);
                        }
                    }
                }
            }

        }

        #endregion

        #region Designer

        private IContainer components;
        private Panel pBottom;
        private Label lblInfo;
        private TabPage tabPageFind;
        private TabPage tabPageReplace;
        private Label lblFind1;
        private ComboBox cboFind1;
        private CheckBox chkWord_1;
        private CheckBox chkCase_1;
        private Button btn_Find_1;
        private Button btn_Close_1;
        private Button btn_Find_Current_1;
        private Button btn_Count_1;
        private GroupBox box;
        private RadioButton radioDn1;
        private RadioButton radioUp1;
        private ComboBox cboFind2;
        private Label lblFind2;
        private CheckBox chkCase_2;
        private CheckBox chkWord_2;
        private GroupBox box2;
        private RadioButton radioDn2;
        private RadioButton radioUp2;
        private Button btn_Close_2;
        private Button btn_Find_2;
        private ComboBox cboRepl2;
        private Label lblReplace2;
        private Button btn_Rep_Cur_2;
        private Button btn_Replace_2;
        public TabControl tab;

        /// <summary>
        /// Disposes the designer container when it exists, then lets the base form release itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and attaches all button, check box, radio, tab and closing
        /// handlers; Combo_Lost_Focus is attached only in Config. The constructor later overwrites
        /// many of these sizes, positions and texts.
        /// </summary>
        private void InitializeComponent()
        {
            this.pBottom = new Panel();
            this.lblInfo = new Label();
            this.tab = new TabControl();
            this.tabPageFind = new TabPage();
            this.box = new GroupBox();
            this.radioDn1 = new RadioButton();
            this.radioUp1 = new RadioButton();
            this.btn_Close_1 = new Button();
            this.btn_Find_Current_1 = new Button();
            this.btn_Count_1 = new Button();
            this.btn_Find_1 = new Button();
            this.chkCase_1 = new CheckBox();
            this.chkWord_1 = new CheckBox();
            this.cboFind1 = new ComboBox();
            this.lblFind1 = new Label();
            this.tabPageReplace = new TabPage();
            this.cboRepl2 = new ComboBox();
            this.lblReplace2 = new Label();
            this.btn_Rep_Cur_2 = new Button();
            this.btn_Replace_2 = new Button();
            this.btn_Close_2 = new Button();
            this.btn_Find_2 = new Button();
            this.box2 = new GroupBox();
            this.radioDn2 = new RadioButton();
            this.radioUp2 = new RadioButton();
            this.chkCase_2 = new CheckBox();
            this.chkWord_2 = new CheckBox();
            this.cboFind2 = new ComboBox();
            this.lblFind2 = new Label();
            this.pBottom.SuspendLayout();
            this.tab.SuspendLayout();
            this.tabPageFind.SuspendLayout();
            this.box.SuspendLayout();
            this.tabPageReplace.SuspendLayout();
            this.box2.SuspendLayout();
            this.SuspendLayout();
            // 
            // pBottom
            // 
            this.pBottom.BackColor = Color.FromArgb(224, 224, 224);
            this.pBottom.Controls.Add(this.lblInfo);
            this.pBottom.Dock = DockStyle.Bottom;
            this.pBottom.Location = new Point(0, 292);
            this.pBottom.Name = "pBottom";
            this.pBottom.Size = new Size(499, 38);
            this.pBottom.TabIndex = 0;
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Font = new Font("Segoe UI", 9F, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point, 0);
            this.lblInfo.ForeColor = Color.Maroon;
            this.lblInfo.Location = new Point(5, 4);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new Size(54, 20);
            this.lblInfo.TabIndex = 1;
            this.lblInfo.Text = "label1";
            // 
            // tab
            // 
            this.tab.Controls.Add(this.tabPageFind);
            this.tab.Controls.Add(this.tabPageReplace);
            this.tab.Dock = DockStyle.Fill;
            this.tab.Location = new Point(0, 0);
            this.tab.Name = "tab";
            this.tab.SelectedIndex = 0;
            this.tab.Size = new Size(499, 292);
            this.tab.TabIndex = 1;
            this.tab.SelectedIndexChanged += this.Tab_Changed;
            // 
            // tabPageFind
            // 
            this.tabPageFind.Controls.Add(this.box);
            this.tabPageFind.Controls.Add(this.btn_Close_1);
            this.tabPageFind.Controls.Add(this.btn_Find_Current_1);
            this.tabPageFind.Controls.Add(this.btn_Count_1);
            this.tabPageFind.Controls.Add(this.btn_Find_1);
            this.tabPageFind.Controls.Add(this.chkCase_1);
            this.tabPageFind.Controls.Add(this.chkWord_1);
            this.tabPageFind.Controls.Add(this.cboFind1);
            this.tabPageFind.Controls.Add(this.lblFind1);
            this.tabPageFind.Location = new Point(4, 29);
            this.tabPageFind.Name = "tabPageFind";
            this.tabPageFind.Padding = new Padding(3);
            this.tabPageFind.Size = new Size(491, 259);
            this.tabPageFind.TabIndex = 0;
            this.tabPageFind.Text = "Find";
            this.tabPageFind.UseVisualStyleBackColor = true;
            // 
            // box
            // 
            this.box.Controls.Add(this.radioDn1);
            this.box.Controls.Add(this.radioUp1);
            this.box.Location = new Point(172, 164);
            this.box.Name = "box";
            this.box.Size = new Size(134, 56);
            this.box.TabIndex = 8;
            this.box.TabStop = false;
            this.box.Text = " Direction ";
            // 
            // radioDn1
            // 
            this.radioDn1.AutoSize = true;
            this.radioDn1.Location = new Point(77, 20);
            this.radioDn1.Name = "radioDn1";
            this.radioDn1.Size = new Size(69, 24);
            this.radioDn1.TabIndex = 12;
            this.radioDn1.TabStop = true;
            this.radioDn1.Text = "Down";
            this.radioDn1.UseVisualStyleBackColor = true;
            this.radioDn1.CheckedChanged += this.Radio_Click;
            // 
            // radioUp1
            // 
            this.radioUp1.AutoSize = true;
            this.radioUp1.Location = new Point(17, 20);
            this.radioUp1.Name = "radioUp1";
            this.radioUp1.Size = new Size(49, 24);
            this.radioUp1.TabIndex = 11;
            this.radioUp1.TabStop = true;
            this.radioUp1.Text = "Up";
            this.radioUp1.UseVisualStyleBackColor = true;
            this.radioUp1.CheckedChanged += this.Radio_Click;
            // 
            // btn_Close_1
            // 
            this.btn_Close_1.Location = new Point(357, 151);
            this.btn_Close_1.Name = "btn_Close_1";
            this.btn_Close_1.Size = new Size(120, 31);
            this.btn_Close_1.TabIndex = 34;
            this.btn_Close_1.Text = "Fermer";
            this.btn_Close_1.UseVisualStyleBackColor = true;
            this.btn_Close_1.Click += this.Button_Form_Close;
            // 
            // btn_Find_Current_1
            // 
            this.btn_Find_Current_1.Location = new Point(358, 80);
            this.btn_Find_Current_1.Name = "btn_Find_Current_1";
            this.btn_Find_Current_1.Size = new Size(119, 59);
            this.btn_Find_Current_1.TabIndex = 33;
            this.btn_Find_Current_1.Text = "Find All in Current Document";
            this.btn_Find_Current_1.UseVisualStyleBackColor = true;
            this.btn_Find_Current_1.Click += this.Button_Find_All;
            // 
            // btn_Count_1
            // 
            this.btn_Count_1.Location = new Point(358, 45);
            this.btn_Count_1.Name = "btn_Count_1";
            this.btn_Count_1.Size = new Size(119, 21);
            this.btn_Count_1.TabIndex = 32;
            this.btn_Count_1.Text = "Count";
            this.btn_Count_1.UseVisualStyleBackColor = true;
            this.btn_Count_1.Click += this.Button_Find_Count;
            // 
            // btn_Find_1
            // 
            this.btn_Find_1.Location = new Point(358, 5);
            this.btn_Find_1.Name = "btn_Find_1";
            this.btn_Find_1.Size = new Size(119, 26);
            this.btn_Find_1.TabIndex = 31;
            this.btn_Find_1.Text = "Find";
            this.btn_Find_1.UseVisualStyleBackColor = true;
            this.btn_Find_1.Click += this.Button_Find_Next;
            // 
            // chkCase_1
            // 
            this.chkCase_1.AutoSize = true;
            this.chkCase_1.Location = new Point(5, 98);
            this.chkCase_1.Name = "chkCase_1";
            this.chkCase_1.Size = new Size(62, 24);
            this.chkCase_1.TabIndex = 3;
            this.chkCase_1.Text = "Case";
            this.chkCase_1.UseVisualStyleBackColor = true;
            this.chkCase_1.CheckedChanged += this.Check_Sensitive;
            // 
            // chkWord_1
            // 
            this.chkWord_1.AutoSize = true;
            this.chkWord_1.Location = new Point(5, 73);
            this.chkWord_1.Name = "chkWord_1";
            this.chkWord_1.Size = new Size(183, 24);
            this.chkWord_1.TabIndex = 2;
            this.chkWord_1.Text = "Mot entier uniquement";
            this.chkWord_1.UseVisualStyleBackColor = true;
            this.chkWord_1.CheckedChanged += this.Check_Wordlonly;
            // 
            // cboFind1
            // 
            this.cboFind1.FormattingEnabled = true;
            this.cboFind1.Location = new Point(99, 7);
            this.cboFind1.Name = "cboFind1";
            this.cboFind1.Size = new Size(207, 28);
            this.cboFind1.TabIndex = 1;
            // 
            // lblFind1
            // 
            this.lblFind1.AutoSize = true;
            this.lblFind1.Location = new Point(5, 10);
            this.lblFind1.Name = "lblFind1";
            this.lblFind1.Size = new Size(88, 20);
            this.lblFind1.TabIndex = 0;
            this.lblFind1.Text = "Recherche : ";
            // 
            // tabPageReplace
            // 
            this.tabPageReplace.Controls.Add(this.cboRepl2);
            this.tabPageReplace.Controls.Add(this.lblReplace2);
            this.tabPageReplace.Controls.Add(this.btn_Rep_Cur_2);
            this.tabPageReplace.Controls.Add(this.btn_Replace_2);
            this.tabPageReplace.Controls.Add(this.btn_Close_2);
            this.tabPageReplace.Controls.Add(this.btn_Find_2);
            this.tabPageReplace.Controls.Add(this.box2);
            this.tabPageReplace.Controls.Add(this.chkCase_2);
            this.tabPageReplace.Controls.Add(this.chkWord_2);
            this.tabPageReplace.Controls.Add(this.cboFind2);
            this.tabPageReplace.Controls.Add(this.lblFind2);
            this.tabPageReplace.Location = new Point(4, 29);
            this.tabPageReplace.Name = "tabPageReplace";
            this.tabPageReplace.Padding = new Padding(3);
            this.tabPageReplace.Size = new Size(491, 259);
            this.tabPageReplace.TabIndex = 1;
            this.tabPageReplace.Text = "Replace";
            this.tabPageReplace.UseVisualStyleBackColor = true;
            // 
            // cboRepl2
            // 
            this.cboRepl2.FormattingEnabled = true;
            this.cboRepl2.Location = new Point(99, 45);
            this.cboRepl2.Name = "cboRepl2";
            this.cboRepl2.Size = new Size(207, 28);
            this.cboRepl2.TabIndex = 2;
            // 
            // lblReplace2
            // 
            this.lblReplace2.AutoSize = true;
            this.lblReplace2.Location = new Point(6, 46);
            this.lblReplace2.Name = "lblReplace2";
            this.lblReplace2.Size = new Size(112, 20);
            this.lblReplace2.TabIndex = 14;
            this.lblReplace2.Text = "Remplace par : ";
            // 
            // btn_Rep_Cur_2
            // 
            this.btn_Rep_Cur_2.Location = new Point(331, 107);
            this.btn_Rep_Cur_2.Name = "btn_Rep_Cur_2";
            this.btn_Rep_Cur_2.Size = new Size(128, 43);
            this.btn_Rep_Cur_2.TabIndex = 33;
            this.btn_Rep_Cur_2.Text = "Replace All";
            this.btn_Rep_Cur_2.UseVisualStyleBackColor = true;
            this.btn_Rep_Cur_2.Click += this.Button_Replace_All;
            // 
            // btn_Replace_2
            // 
            this.btn_Replace_2.Location = new Point(331, 45);
            this.btn_Replace_2.Name = "btn_Replace_2";
            this.btn_Replace_2.Size = new Size(128, 23);
            this.btn_Replace_2.TabIndex = 32;
            this.btn_Replace_2.Text = "Replace";
            this.btn_Replace_2.UseVisualStyleBackColor = true;
            this.btn_Replace_2.Click += this.Button_Replace_Cur;
            // 
            // btn_Close_2
            // 
            this.btn_Close_2.Location = new Point(339, 200);
            this.btn_Close_2.Name = "btn_Close_2";
            this.btn_Close_2.Size = new Size(120, 31);
            this.btn_Close_2.TabIndex = 34;
            this.btn_Close_2.Text = "Fermer";
            this.btn_Close_2.UseVisualStyleBackColor = true;
            this.btn_Close_2.Click += this.Button_Form_Close;
            // 
            // btn_Find_2
            // 
            this.btn_Find_2.Location = new Point(331, 14);
            this.btn_Find_2.Name = "btn_Find_2";
            this.btn_Find_2.Size = new Size(105, 23);
            this.btn_Find_2.TabIndex = 31;
            this.btn_Find_2.Text = "Find";
            this.btn_Find_2.UseVisualStyleBackColor = true;
            this.btn_Find_2.Click += this.Button_Replace_Next;
            // 
            // box2
            // 
            this.box2.Controls.Add(this.radioDn2);
            this.box2.Controls.Add(this.radioUp2);
            this.box2.Location = new Point(150, 167);
            this.box2.Name = "box2";
            this.box2.Size = new Size(134, 56);
            this.box2.TabIndex = 9;
            this.box2.TabStop = false;
            this.box2.Text = " Direction ";
            // 
            // radioDn2
            // 
            this.radioDn2.AutoSize = true;
            this.radioDn2.Location = new Point(77, 20);
            this.radioDn2.Name = "radioDn2";
            this.radioDn2.Size = new Size(69, 24);
            this.radioDn2.TabIndex = 22;
            this.radioDn2.TabStop = true;
            this.radioDn2.Text = "Down";
            this.radioDn2.UseVisualStyleBackColor = true;
            this.radioDn2.CheckedChanged += this.Radio_Click;
            // 
            // radioUp2
            // 
            this.radioUp2.AutoSize = true;
            this.radioUp2.Location = new Point(17, 20);
            this.radioUp2.Name = "radioUp2";
            this.radioUp2.Size = new Size(49, 24);
            this.radioUp2.TabIndex = 21;
            this.radioUp2.TabStop = true;
            this.radioUp2.Text = "Up";
            this.radioUp2.UseVisualStyleBackColor = true;
            this.radioUp2.CheckedChanged += this.Radio_Click;
            // 
            // chkCase_2
            // 
            this.chkCase_2.AutoSize = true;
            this.chkCase_2.Location = new Point(9, 126);
            this.chkCase_2.Name = "chkCase_2";
            this.chkCase_2.Size = new Size(62, 24);
            this.chkCase_2.TabIndex = 12;
            this.chkCase_2.Text = "Case";
            this.chkCase_2.UseVisualStyleBackColor = true;
            this.chkCase_2.CheckedChanged += this.Check_Sensitive;
            // 
            // chkWord_2
            // 
            this.chkWord_2.AutoSize = true;
            this.chkWord_2.Location = new Point(9, 101);
            this.chkWord_2.Name = "chkWord_2";
            this.chkWord_2.Size = new Size(183, 24);
            this.chkWord_2.TabIndex = 11;
            this.chkWord_2.Text = "Mot entier uniquement";
            this.chkWord_2.UseVisualStyleBackColor = true;
            this.chkWord_2.CheckedChanged += this.Check_Wordlonly;
            // 
            // cboFind2
            // 
            this.cboFind2.FormattingEnabled = true;
            this.cboFind2.Location = new Point(100, 10);
            this.cboFind2.Name = "cboFind2";
            this.cboFind2.Size = new Size(207, 28);
            this.cboFind2.TabIndex = 1;
            // 
            // lblFind2
            // 
            this.lblFind2.AutoSize = true;
            this.lblFind2.Location = new Point(5, 10);
            this.lblFind2.Name = "lblFind2";
            this.lblFind2.Size = new Size(88, 20);
            this.lblFind2.TabIndex = 2;
            this.lblFind2.Text = "Recherche : ";
            // 
            // Fsearch
            // 
            this.AutoScaleDimensions = new SizeF(8F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(499, 330);
            this.Controls.Add(this.tab);
            this.Controls.Add(this.pBottom);
            this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.Margin = new Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Fsearch";
            this.ShowIcon = false;
            this.Text = "Searching...";
            this.FormClosing += this.Form_Search_Closing;
            this.pBottom.ResumeLayout(false);
            this.pBottom.PerformLayout();
            this.tab.ResumeLayout(false);
            this.tabPageFind.ResumeLayout(false);
            this.tabPageFind.PerformLayout();
            this.box.ResumeLayout(false);
            this.box.PerformLayout();
            this.tabPageReplace.ResumeLayout(false);
            this.tabPageReplace.PerformLayout();
            this.box2.ResumeLayout(false);
            this.box2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}

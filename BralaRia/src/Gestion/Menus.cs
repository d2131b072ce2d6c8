/*
 * Builds a right-click menu for a RichTextBox that writes template markup into the text: comment
 * lines, margin and page directives, bold/italic/underline tags, %IF blocks, math and logic
 * operators, image references, and the fields of an optional Sujet. The constructor adds the
 * top-level items, and each Create_* method fills one submenu and wires its leaves to Item_Click,
 * or to Field_Click for subject fields. Set_Langue then relabels most items in English or French
 * from Global.PROG_LANGUE. A click looks up the item's Name to pick a string pair, and Tags writes
 * that pair into the current selection and selects the result. The Name strings are what link the
 * Create_* methods to Item_Click's switch, so a name changed on one side must be changed on the
 * other.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BralaRia.Keys;
using BralaRia.Static;
using BralaRia.Utiles;
using Global = BralaRia.Static.CtlVariables.Global;

namespace BralaRia.Gestion
{
    class Menus
    {
        /// <summary>
        /// Editor that every insertion targets; Tags reads and replaces its current selection.
        /// </summary>
        private readonly RichTextBox rtb;
        /// <summary>
        /// Public so the owner can attach it to a control; it holds the eight submenus and, when a
        /// Sujet is given, a separator and the subject submenu.
        /// </summary>
        public readonly ContextMenuStrip menu;

        private readonly ToolStripMenuItem mComment;
        private readonly ToolStripMenuItem mMargin;
        private readonly ToolStripMenuItem mFormatting;
        private readonly ToolStripMenuItem mFont;
        private readonly ToolStripMenuItem mCondition;
        private readonly ToolStripMenuItem mMath;
        private readonly ToolStripMenuItem mLogic;
        private readonly ToolStripMenuItem mLogo;
        private ToolStripMenuItem mComment1;
        private ToolStripMenuItem mComment2;
        private ToolStripMenuItem mComment3;
        private ToolStripMenuItem mMargin1;
        private ToolStripMenuItem mMargin2;
        private ToolStripMenuItem mMargin3;
        private ToolStripMenuItem mMargin4;
        private ToolStripMenuItem mFormat1;
        private ToolStripMenuItem mFormat2;
        private ToolStripMenuItem mFormat3;
        private ToolStripMenuItem mFormat4;
        private ToolStripMenuItem mFormat5;
        private ToolStripMenuItem mCond4;
        private ToolStripMenuItem mCond5;
        private ToolStripMenuItem mLogic1;
        private ToolStripMenuItem mLogic2;
        private ToolStripMenuItem mMath01;
        private ToolStripMenuItem mMath02;
        private ToolStripMenuItem mMath03;
        private ToolStripMenuItem mMath04;
        private ToolStripMenuItem mMath05;
        private ToolStripMenuItem mMath06;
        private ToolStripMenuItem mMath07;
        private ToolStripMenuItem mMath08;
        private ToolStripMenuItem mMath09;
        private ToolStripMenuItem mMath10;
        private ToolStripMenuItem mMath11;
        private ToolStripMenuItem mBold;
        private ToolStripMenuItem mItalic;
        private ToolStripMenuItem mUnder;
        private ToolStripMenuItem mSujet;
        /// <summary>
        /// Flat store for subject fields and their options, sized in the constructor; it stays null
        /// when no Sujet is passed.
        /// </summary>
        private readonly ToolStripMenuItem[] mItems;
        private ToolStripMenuItem mLogo1;
        private ToolStripMenuItem mLogo2;

        /// <summary>
        /// Point size for the menu's bold font and for every item's regular font made by SetFont.
        /// </summary>
        private readonly int font1 = 9;
        

        /// <summary>
        /// The langue argument is not read here; the display language comes from
        /// Global.PROG_LANGUE, both in Set_Langue and in the creation texts of mComment2 and
        /// mComment3.
        /// </summary>
        public Menus(Sujet sujet, string langue, RichTextBox richtextbox)
        {
            rtb = richtextbox;

            // ShowImageMargin is off because no item has an icon, so the text starts at the left
            // edge.
            menu = new ContextMenuStrip()
            {
                Font = new Font("Consolas", font1, FontStyle.Bold),
                ShowImageMargin = false
            };
            mComment = new ToolStripMenuItem();
            mMargin = new ToolStripMenuItem();
            mFormatting = new ToolStripMenuItem();
            mFont = new ToolStripMenuItem();
            mCondition = new ToolStripMenuItem();
            mMath = new ToolStripMenuItem();
            mLogic = new ToolStripMenuItem();
            mLogo = new ToolStripMenuItem();

            // Each parent is added before its Create_* call, which sets the child fields that
            // Set_Langue later relabels; the top-level order here is the order shown on screen.
            menu.Items.Add(mComment);
            Create_Comments();

            menu.Items.Add(mMargin);
            Create_Margin();

            menu.Items.Add(mFormatting);
            Create_Formatting();

            menu.Items.Add(mFont);
            Create_Font();

            menu.Items.Add(mCondition);
            Create_Condition();

            menu.Items.Add(mMath);
            Create_Math();

            menu.Items.Add(mLogic);
            Create_Logic();
            
            menu.Items.Add(mLogo);
            Create_Logo();

            // mSujet is always created so the field is never null, but it is added to the menu
            // only when a Sujet is given.
            mSujet = new ToolStripMenuItem();
            if (sujet != null)
            {
                menu.Items.Add(new ToolStripSeparator());

                mSujet.Text = sujet.titre;
                // Each field takes one slot, plus one per option: a field with no options gives 1
                // and a field with 2 options gives 3, so those two together give count = 4.
                int count = 0;
                foreach (Champ champ in sujet.champs)
                {
                    count += champ.options.Count + 1;
                }
                mItems = new ToolStripMenuItem[count];
                menu.Items.Add(mSujet);
                // Must follow the sizing of mItems, since Create_Champs writes into that array by
                // index.
                Create_Champs(sujet);
            }
            
            // Runs last because it sets Text on the child items that the Create_* calls have just
            // made; called before them it would hit null fields.
            Set_Langue();
        }

        /// <summary>
        /// Any value other than "e" gives French. Items not named here, such as mComment2,
        /// mComment3, mFormat4, mFormat5, mCond4, mCond5 and mSujet, keep the text set when they
        /// were created.
        /// </summary>
        private void Set_Langue()
        {
            if (Global.PROG_LANGUE == "e")
            {
                mComment.Text = "Comments";
                mComment1.Text = "Comment %*";
                mMargin.Text = "Margin (N in inches)";
                mMargin1.Text = "%TM N - Top margin";
                mMargin2.Text = "%BM N - Bottom margin";
                mMargin3.Text = "%LM N - Left margin";
                mMargin4.Text = "%RM N - Right margin";
                mFormatting.Text = "Formatting";
                mFormat1.Text = "%NL - Start a new line";
                mFormat2.Text = "%NP - Start a page";
                mFormat3.Text = "%CP N - Indicates a conditional page break (N in inches)";
                mFont.Text = "Fonts";
                mBold.Text = "Bold <B></B>";
                mItalic.Text = "Italic <I></I>";
                mUnder.Text = "Underline <U></U>";
                mCondition.Text = "Conditions";
                mMath.Text = "Mathematics operators";
                mMath01.Text = "Add +";
                mMath02.Text = "Substract -";
                mMath03.Text = "Multiply *";
                mMath04.Text = "Divide /";
                mMath05.Text = "Equals =";
                mMath06.Text = "Does not equal !=";
                mMath07.Text = "Less than <";
                mMath08.Text = "Greater than >";
                mMath09.Text = "Less than or equal to <=";
                mMath10.Text = "Greater than of equal to >=";
                mMath11.Text = "Brackets containing any statement ( )";
                mLogic.Text = "Logical operators";
                mLogic1.Text = "Logical %AND";
                mLogic2.Text = "Logical %OR";
                mLogo.Text = "Add Logo";
                mLogo1.Text = "Corporation Logo (bmp)";
                mLogo2.Text = "Corporation Signature (bmp)";
            }
            else
            {
                // french
                mComment.Text = "Commentaires";
                mComment1.Text = "Commentaire %*";
                mMargin.Text = "Marges (N en pouce)";
                mMargin1.Text = "%TM N - Marge du haut";
                mMargin2.Text = "%BM N - Marge du bas";
                mMargin3.Text = "%LM N - Marge de gauche";
                mMargin4.Text = "%RM N - Marge de droite";
                mFormatting.Text = "Formatage";
                mFormat1.Text = "%NL - Commence une nouvelle ligne";
                mFormat2.Text = "%NP - Commence une nouvelle page";
                mFormat3.Text = "%CP N - Indique un saut de page conditionnel (N en pouce)";
                mFont.Text = "Apparence des caractères";
                mBold.Text = "Gras <B></B>";
                mItalic.Text = "Italique <I></I>";
                mUnder.Text = "Surlignage <U></U>";
                mCondition.Text = "Conditions";
                mMath.Text = "Opérateurs mathématiques";
                mMath01.Text = "Addition +";
                mMath02.Text = "Soustraction -";
                mMath03.Text = "Multiplication *";
                mMath04.Text = "Division /";
                mMath05.Text = "Égal =";
                mMath06.Text = "Non égal !=";
                mMath07.Text = "Inférieur à <";
                mMath08.Text = "Supérieur à >";
                mMath09.Text = "Inférieur ou égal à <=";
                mMath10.Text = "Supérieur ou éagle à >=";
                mMath11.Text = "Parenthèses renfermant toute proposition ( )";
                mLogic.Text = "Opérateurs logiques";
                mLogic1.Text = "%AND (logique ET)";
                mLogic2.Text = "%OR  (logique OU)";
                mLogo.Text = "Ajouter Logo";
                mLogo1.Text = "Logo de la compagnie (bmp)";
                mLogo2.Text = "Signature de la compagnie (bmp)";
            }
        }

        /// <summary>
        /// Returns a new regular Consolas Font of the given point size on each call, so each item
        /// gets its own Font.
        /// </summary>
        private Font SetFont(int grosseur)
        {
            return new Font("Consolas", grosseur, FontStyle.Regular);
        }

        /// <summary>
        /// Each Name set here must match a case in Item_Click, which uses it to choose the text to
        /// insert.
        /// </summary>
        private void Create_Comments()
        {
            mComment1 = new ToolStripMenuItem()
            {
                Name = "mComment1",
                Font = SetFont(font1),
                Text = "%*"
            };
            mComment1.Click += Item_Click;
            mComment.DropDownItems.Add(mComment1);

            // These two labels are picked only when PROG_LANGUE is exactly "f"; any other value
            // keeps the English text.
            string texte2 = "Title: %* ===============";
            if (Global.PROG_LANGUE == "f") texte2 = "Titre : %* ===============";
            mComment2 = new ToolStripMenuItem()
            {
                Name = "mComment2",
                Font = SetFont(font1),
                Text = texte2
            };
            mComment2.Click += Item_Click;
            mComment.DropDownItems.Add(mComment2);

            string texte3 = "Subject: %* --------------";
            if (Global.PROG_LANGUE == "f") texte3 = "Sujet : %* -----------------";
            mComment3 = new ToolStripMenuItem()
            {
                Name = "mComment3",
                Font = SetFont(font1),
                Text = texte3
            };
            mComment3.Click += Item_Click;
            mComment.DropDownItems.Add(mComment3);
        }

        private void Create_Margin()
        {
            // The Names here use "mMarge" even though the fields are mMargin; Item_Click matches
            // on these "mMarge" strings.
            mMargin1 = new ToolStripMenuItem()
            {
                Name = "mMarge1",
                Font = SetFont(font1),
                Text = "%TM"
            };
            mMargin2 = new ToolStripMenuItem()
            {
                Name = "mMarge2",
                Font = SetFont(font1),
                Text = "%BM"
            };
            mMargin3 = new ToolStripMenuItem()
            {
                Name = "mMarge3",
                Font = SetFont(font1),
                Text = "%LM"
            };
            mMargin4 = new ToolStripMenuItem
            {
                Name = "mMarge4",
                Font = SetFont(font1),
                Text = "%RM"
            };
            mMargin1.Click += Item_Click;
            mMargin2.Click += Item_Click;
            mMargin3.Click += Item_Click;
            mMargin4.Click += Item_Click;
            mMargin.DropDownItems.Add(mMargin1);
            mMargin.DropDownItems.Add(mMargin2);
            mMargin.DropDownItems.Add(mMargin3);
            mMargin.DropDownItems.Add(mMargin4);
        }

        private void Create_Formatting()
        {
            // The creation texts of mFormat1 to mFormat3 are replaced by Set_Langue; what gets
            // inserted comes only from their Names in Item_Click.
            mFormat1 = new ToolStripMenuItem()
            {
                Name = "mFormat1",
                Font = SetFont(font1),
                Text = "%TM"
            };
            mFormat2 = new ToolStripMenuItem()
            {
                Name = "mFormat2",
                Font = SetFont(font1),
                Text = "%BM"
            };
            mFormat3 = new ToolStripMenuItem()
            {
                Name = "mFormat3",
                Font = SetFont(font1),
                Text = "%LM"
            };
            // mFormat4 and mFormat5 keep these labels in both languages; they insert the words "
            // percent" and " pourcent", each with a leading space.
            mFormat4 = new ToolStripMenuItem
            {
                Name = "mFormat4",
                Font = SetFont(font1),
                Text = "Percent"
            };
            mFormat5 = new ToolStripMenuItem
            {
                Name = "mFormat5",
                Font = SetFont(font1),
                Text = "Pourcent"
            };

            mFormat1.Click += Item_Click;
            mFormat2.Click += Item_Click;
            mFormat3.Click += Item_Click;
            mFormat4.Click += Item_Click;
            mFormat5.Click += Item_Click;

            mFormatting.DropDownItems.Add(mFormat1);
            mFormatting. DropDownItems.Add(mFormat2);
            mFormatting.DropDownItems.Add(mFormat3);
            // The separator divides the page directives above from the two word items below.
            mFormatting.DropDownItems.Add(new ToolStripSeparator());
            mFormatting.DropDownItems.Add(mFormat4);
            mFormatting.DropDownItems.Add(mFormat5);
        }

        private void Create_Font()
        {
            // Each of these wraps the selection in a pair of tags; clicking again on a selection
            // that holds the opening tag removes the tags.
            mBold = new ToolStripMenuItem()
            {
                Name = "mBold",
                Font = SetFont(font1),
                Text = "Bold"
            };
            mItalic = new ToolStripMenuItem()
            {
                Name = "mItalic",
                Font = SetFont(font1),
                Text = "Italic"
            };
            mUnder = new ToolStripMenuItem()
            {
                Name = "mUnder",
                Font = SetFont(font1),
                Text = "Underline"
            };
            mBold.Click += Item_Click;
            mItalic.Click += Item_Click;
            mUnder.Click += Item_Click;
            mFont.DropDownItems.Add(mBold);
            mFont.DropDownItems.Add(mItalic);
            mFont.DropDownItems.Add(mUnder);
        }

        private void Create_Condition()
        {
            // mCond4 inserts an %IF/%ENDIF block and mCond5 an %IF/%ELSE/%ENDIF block, each with
            // placeholder lines; both keep these labels in either language.
            mCond4 = new ToolStripMenuItem()
            {
                Name = "mCond4",
                Font = SetFont(font1),
                Text = "%IF - %ENDIF"
            };
            mCond5 = new ToolStripMenuItem()
            {
                Name = "mCond5",
                Font = SetFont(font1),
                Text = "%IF - %ELSE - %ENDIF"
            };
            mCond4.Click += Item_Click;
            mCond5.Click += Item_Click;
            mCondition.DropDownItems.Add(mCond4);
            mCondition.DropDownItems.Add(mCond5);
        }

        private void Create_Math()
        {
            // Each of these inserts the operator shown after its label; if the selection already
            // holds that operator, Tags removes it instead.
            mMath01 = new ToolStripMenuItem()
            {
                Name = "mMath01",
                Font = SetFont(font1),
                Text = "+"
            };
            mMath02 = new ToolStripMenuItem()
            {
                Name = "mMath02",
                Font = SetFont(font1),
                Text = "-"
            };
            mMath03 = new ToolStripMenuItem()
            {
                Name = "mMath03",
                Font = SetFont(font1),
                Text = "*"
            };
            mMath04 = new ToolStripMenuItem()
            {
                Name = "mMath04",
                Font = SetFont(font1),
                Text = "/"
            };
            mMath05 = new ToolStripMenuItem()
            {
                Name = "mMath05",
                Font = SetFont(font1),
                Text = "="
            };
            mMath06 = new ToolStripMenuItem()
            {
                Name = "mMath06",
                Font = SetFont(font1),
                Text = "!="
            };
            mMath07 = new ToolStripMenuItem()
            {
                Name = "mMath07",
                Font = SetFont(font1),
                Text = "<"
            };
            mMath08 = new ToolStripMenuItem()
            {
                Name = "mMath08",
                Font = SetFont(font1),
                Text = ">"
            };
            mMath09 = new ToolStripMenuItem()
            {
                Name = "mMath09",
                Font = SetFont(font1),
                Text = "<="
            };
            mMath10 = new ToolStripMenuItem()
            {
                Name = "mMath10",
                Font = SetFont(font1),
                Text = ">="
            };
            mMath11 = new ToolStripMenuItem()
            {
                Name = "mMath11",
                Font = SetFont(font1),
                Text = "( )"
            };

            mMath01.Click += Item_Click;
            mMath02.Click += Item_Click;
            mMath03.Click += Item_Click;
            mMath04.Click += Item_Click;
            mMath05.Click += Item_Click;
            mMath06.Click += Item_Click;
            mMath07.Click += Item_Click;
            mMath08.Click += Item_Click;
            mMath09.Click += Item_Click;
            mMath10.Click += Item_Click;
            mMath11.Click += Item_Click;

            mMath.DropDownItems.Add(mMath01);
            mMath.DropDownItems.Add(mMath02);
            mMath.DropDownItems.Add(mMath03);
            mMath.DropDownItems.Add(mMath04);
            mMath.DropDownItems.Add(mMath05);
            mMath.DropDownItems.Add(mMath06);
            mMath.DropDownItems.Add(mMath07);
            mMath.DropDownItems.Add(mMath08);
            mMath.DropDownItems.Add(mMath09);
            mMath.DropDownItems.Add(mMath10);
            mMath.DropDownItems.Add(mMath11);
        }

        private void Create_Logic()
        {
            mLogic1 = new ToolStripMenuItem()
            {
                Name = "mLogic1",
                Font = SetFont(font1),
                Text = "%AND"
            };
            mLogic2 = new ToolStripMenuItem()
            {
                Name = "mLogic2",
                Font = SetFont(font1),
                Text = "%OR"
            };

            mLogic1.Click += Item_Click;
            mLogic2.Click += Item_Click;

            mLogic.DropDownItems.Add(mLogic1);
            mLogic.DropDownItems.Add(mLogic2);
        }

        /// <summary>
        /// Walks the fields in order: y is the next free slot and j is the slot of the current
        /// field. A field with no options is itself a clickable leaf; a field with options gets one
        /// child item per option, stored in the slots after it.
        /// </summary>
        private void Create_Champs(Sujet sujet)
        {
            // Trace with field A (no options) then field B (options P, Q): A goes to slot 0 and y
            // becomes 1; B goes to slot 1 and y goes 2 and 3 for P and Q, which are added under
            // mItems[1].
            int y = 0;
            int j = 0;
            for (int i = 0; i < sujet.champs.Count; i++)
            {
                var champ = sujet.champs[i];
                j = y;

                // The item name uses the field index i, while the option names below use the slot
                // number y.
                mItems[j] = new ToolStripMenuItem()
                {
                    Name = "mItems" + i,
                    Font = SetFont(font1),
                    Text = champ.affichage
                };
                mSujet.DropDownItems.Add(mItems[j]);
                // Only option-less fields get Field_Click; a field with options acts as a parent
                // menu, and its children get the handler.
                if (champ.options.Count == 0)
                {
                    mItems[j].Click += Field_Click;
                    y++;
                }
                else
                {
                    foreach (var option in champ.options)
                    {
                        y++;
                        mItems[y] = new ToolStripMenuItem()
                        {
                            Name = "mOptions" + y,
                            Font = SetFont(font1),
                            Text = option.affichage
                        };
                        mItems[y].Click += Field_Click;
                        mItems[j].DropDownItems.Add(mItems[y]);
                    }
                }
            }
        }
        /// <summary>
        /// Both items run the same handler path; what they insert depends only on the string that
        /// Utility.Get_Bitmap returns.
        /// </summary>
        private void Create_Logo()
        {
            mLogo1 = new ToolStripMenuItem()
            {
                Name = "mLogo1",
                Font = SetFont(font1),
                Text = "Add Compagny Logo (bmp)"
            };
            mLogo2 = new ToolStripMenuItem()
            {
                Name = "mLogo2",
                Font = SetFont(font1),
                Text = "Add Signature (bmp)"
            };

            mLogo1.Click += Item_Click;
            mLogo2.Click += Item_Click;

            mLogo.DropDownItems.Add(mLogo1);
            mLogo.DropDownItems.Add(mLogo2);
        }

        /// <summary>
        /// Sends every non-field item to Tags by its Name; a Name with no matching case does
        /// nothing.
        /// </summary>
        private void Item_Click(object sender, EventArgs e)
        {
            string l_photo;
            string s_photo;
            // The cast holds because only ToolStripMenuItem instances are wired to this handler.
            string nomchamp = ((ToolStripMenuItem)sender).Name;
            switch (nomchamp)
            {
                // Comment and directive cases end with "\n", so any text that follows starts on
                // the next line.
                case "mComment1":
                    Tags(string.Empty, "%* \n");
                    break;
                case "mComment2":
                    // The banner's word (Title or Titre) follows PROG_LANGUE; any value but "e"
                    // gives the French word.
                    if (Global.PROG_LANGUE == "e")
                        Tags(string.Empty, "%* ============================================" + "\n" +
                            "%* Title " + "\n" +
                            "%* ============================================" + "\n");
                    else
                        Tags(string.Empty, "%* ============================================" + "\n" +
                            "%* Titre " + "\n" +
                            "%* ============================================" + "\n");
                    break;
                case "mComment3":
                    if (Global.PROG_LANGUE == "e")
                        Tags(string.Empty, "%* -------------------------------------------------------------------------" + "\n" +
                            "%* Subject " + "\n" +
                            "%* -------------------------------------------------------------------------" + "\n");
                    else
                        Tags(string.Empty, "%* -------------------------------------------------------------------------" + "\n" +
                            "%* Sujet " + "\n" +
                            "%* -------------------------------------------------------------------------" + "\n");
                    break;
                case "mMarge1":
                    Tags(string.Empty, "%TM N" + "\n");
                    break;
                case "mMarge2":
                    Tags(string.Empty, "%BM N" + "\n");
                    break;
                case "mMarge3":
                    Tags(string.Empty, "%LM N" + "\n");
                    break;
                case "mMarge4":
                    Tags(string.Empty, "%RM N" + "\n");
                    break;
                case "mFormat1":
                    Tags(string.Empty, "%NL" + "\n");
                    break;
                case "mFormat2":
                    Tags(string.Empty, "%NP" + "\n");
                    break;
                case "mFormat3":
                    Tags(string.Empty, "%CP N " + "\n");
                    break;
                case "mFormat4":
                    Tags(string.Empty, " percent");
                    break;
                case "mFormat5":
                    Tags(string.Empty, " pourcent");
                    break;
                // Only these three cases pass a non-empty first tag, so only they wrap the
                // selection instead of appending after it.
                case "mBold":
                    Tags("<B>", "</B>");
                    break;
                case "mItalic":
                    Tags("<I>", "</I>");
                    break;
                case "mUnder":
                    Tags("<U>", "</U>");
                    break;
                case "mMath01":
                    Tags(string.Empty, "+");
                    break;
                case "mMath02":
                    Tags(string.Empty, "-");
                    break;
                case "mMath03":
                    Tags(string.Empty, "*");
                    break;
                case "mMath04":
                    Tags(string.Empty, "/");
                    break;
                case "mMath05":
                    Tags(string.Empty, "=");
                    break;
                case "mMath06":
                    Tags(string.Empty, "!=");
                    break;
                case "mMath07":
                    Tags(string.Empty, "<");
                    break;
                case "mMath08":
                    Tags(string.Empty, ">");
                    break;
                case "mMath09":
                    Tags(string.Empty, "<=");
                    break;
                case "mMath10":
                    Tags(string.Empty, ">=");
                    break;
                case "mMath11":
                    Tags(string.Empty, "( )");
                    break;
                case "mCond1":
                    Tags(string.Empty, "%IF");
                    break;
                case "mCond2":
                    Tags(string.Empty, "%ELSE");
                    break;
                case "mCond3":
                    Tags(string.Empty, "%ENDIF");
                    break;
                // The block goes after the selection; its "()" is left empty and the bracketed
                // lines are placeholder text.
                case "mCond4":
                    Tags(string.Empty, "%IF ()" + "\n" + "[Insert paragraph here]" + "\n" + "%ENDIF");
                    break;
                case "mCond5":
                    Tags(string.Empty, "%IF ()" + "\n" + "[Insert paragraph here]" + "\n" + "%ELSE" + "\n" + "[Insert Alternative text here]" + "\n" + "%ENDIF");
                    break;
                case "mLogic1":
                    Tags(string.Empty, "%AND");
                    break;
                case "mLogic2":
                    Tags(string.Empty, "%OR");
                    break;
                // Nothing is inserted when the returned string is null or empty, so cancelling
                // leaves the editor unchanged; otherwise it is inserted as "{image" + that string
                // + "}".
                case "mLogo1":
                    l_photo = Utility.Get_Bitmap();
                    if (!string.IsNullOrEmpty(l_photo))
                        Tags(string.Empty, "{image" + l_photo + "}");
                    break;
                case "mLogo2":
                    s_photo = Utility.Get_Bitmap();
                    if (!string.IsNullOrEmpty(s_photo))
                        Tags(string.Empty, "{image" + s_photo + "}");
                    break;

            }

        }

        /// <summary>
        /// Inserts the item's label up to its first space, so a label "ABC some text" inserts
        /// "ABC"; with no space the whole label is used.
        /// </summary>
        private void Field_Click(object sender, EventArgs e)
        {
            var separateur = ((ToolStripMenuItem)sender).Text.Split(' ').First();
            // Split(' ') already drops the spaces, so Trim here only removes other whitespace,
            // such as tabs, from that first word.
            var texte = separateur.Trim();

            Tags(string.Empty, texte);
        }

        /// <summary>
        /// tag1 is the opening text (empty for plain inserts) and tag2 the closing or inserted
        /// text. If the selection already holds them they are removed; otherwise they are placed
        /// around the selection. Either way the result replaces the selection and stays selected.
        /// </summary>
        private void Tags(string tag1, string tag2)
        {
            var textselected = rtb.SelectedText;

            // The Length check is needed because every string contains string.Empty, so without it
            // each plain insert would take this branch.
            if (textselected.Contains(tag1) && tag1.Length > 0)
            {
                // Removing the opening tag also removes any closing tag in the selection, so
                // selecting "<B>x</B>" and clicking Bold leaves "x".
                textselected = textselected.Replace(tag1, string.Empty);
                if (textselected.Contains(tag2))
                    textselected = textselected.Replace(tag2, string.Empty);
            }
            else if (textselected.Contains(tag2))
            {
                // With an empty tag1 this undoes a plain insert: selecting "a + b" and clicking
                // "+" gives "a  b", because every "+" is removed.
                textselected = textselected.Replace(tag2, string.Empty);
            }
            else if (textselected.EndsWith(" "))
            {
                // i counts the trailing spaces so they stay outside the tags: "word  " with Bold
                // gives i = 2 and "<B>word</B>  ".
                int i = textselected.Length - textselected.TrimEnd().Length;
                textselected = textselected.TrimEnd();
                textselected = tag1 + textselected + tag2;

                for (int y = 0; y < i; y++)
                {
                    textselected = textselected + " ";
                }
            }
            else
            {
                // With nothing selected this simply inserts tag1 + tag2 at the caret, for example
                // "<B></B>" or "%NL\n".
                textselected = tag1 + textselected + tag2;
            }

            // The start is saved before the replacement because setting SelectedText moves the
            // caret to the end of the new text.
            var selectionStart = rtb.SelectionStart;
            rtb.SelectedText = textselected;
            rtb.SelectionStart = selectionStart;
            // Selecting exactly the inserted text lets a second click on the same item find the
            // tags and remove them.
            rtb.SelectionLength = textselected.Length;
        }
    }
}

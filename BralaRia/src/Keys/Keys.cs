/*
 * Reads letter-variable files and letter templates into object trees. Creation opens one variables
 * file per tax year and normalises its text. It turns each <pre> block into a Groupe of Sujet
 * entries, each with Champ fields that can carry Option values. Modele cuts a template into
 * Section objects, using @BASIC/@INTERMEDIATE/@ADVANCED tags (with or without %*@END markers) or,
 * when there are no tags, %* frame lines. Each Section keeps its original paragraph next to an
 * optional edited one, which Fcts.Get_Text_From_Model later joins back together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BralaRia.Keys
{
    class Creation
    {
        /// <summary>
        /// Collects groups across every call and is never cleared, so calling Get_All twice on the
        /// same instance adds the groups a second time.
        /// </summary>
        List<Groupe> groupes = new List<Groupe>();

        public Creation() { }

        /// <summary>
        /// Each entry in liste names a folder under Letter_Vars that holds Letter_File. All years
        /// feed the same groupes list, which is returned.
        /// </summary>
        public List<Groupe> Get_All(List<string> liste)
        { 
            for (int i = 0; i < liste.Count; i++)
            {
                var taxyear = liste[i];
                var file = Utiles.Utility.Open_File(Path.Combine(Static.CtlVariables.FilesAndPath.Letter_Vars, taxyear, Static.CtlVariables.FilesAndPath.Letter_File));
                file = Clean(file);
                Create_Groups(file, taxyear);
            }
            return groupes;
        }
        /// <summary>
        /// Removes the "~.1", "~.2" and "~.3" markers, turns tabs into spaces and drops CR. It then
        /// shrinks runs of spaces to one space. The loop is needed because one Replace turns three
        /// spaces into two, and only a second pass gives one.
        /// </summary>
        string Clean(string text)
        {
            text = text.Replace("~.1", "");
            text = text.Replace("~.2", "");
            text = text.Replace("~.3", "");
            text = text.Replace("\t", " ");
            text = text.Replace("\r", "");
            while (text.Contains("  "))
            {
                text = text.Replace("  ", " ");
            }
            return text;
        }
        /// <summary>
        /// Works as a line state machine. Tag tests use the trimmed, lowercased line, while the
        /// kept text keeps its case. Langue and Product stay in force until another marker line
        /// changes them, so each block is tagged with the values current when its &lt;/pre line is
        /// reached.
        /// </summary>
        void Create_Groups(string text, string taxyear)
        { 
            string paragraph = string.Empty;
            int year = Utiles.Calculs.Get_Int(taxyear);
            string Product = "";
            string Langue = "";
            bool is_paragraph = false;

            string[] tab = text.Split('\n');
            for (int i = 0; i < tab.Length; i++)
            {
                string line = tab[i].Trim().ToLower();
                // Checked before collecting, so the closing tag line never becomes part of the
                // paragraph.
                if (line.StartsWith("</pre"))
                {
                    if (paragraph.Trim() != string.Empty)
                    {
                        Creer_Groupe(Product, year, Langue, paragraph.Trim());
                    }
                    is_paragraph = false;
                    paragraph = string.Empty;
                }
                Set_Langue(line, ref Langue);
                Set_Produit(line, ref Product);
                if (is_paragraph)
                {
                    // Blank lines and lines starting with "<" are left out of the paragraph.
                    string new_line = tab[i].Trim();
                    if ((new_line != string.Empty) && !new_line.StartsWith("<"))
                        paragraph += new_line + "\n";
                }
                // Tested after the collecting step, so the opening <pre line itself is not
                // collected.
                if (line.StartsWith("<pre"))
                {
                    is_paragraph = true;
                    continue;
                }
            }
        }
        /// <summary>
        /// The group is added before parsing, so it stays in the list even if no subject is found.
        /// Lines are classified by their first character: uppercase opens a Sujet, '%' adds a field
        /// to the last subject, and a digit adds an option to the last field. A '%' or digit line
        /// with no earlier owner makes Last() throw InvalidOperationException.
        /// </summary>
        void Creer_Groupe(string product, int taxyear, string langue, string text)
        {
            Groupe goupe = new Groupe(product, taxyear, langue);
            groupes.Add(goupe);
            var t = Remove_Exceptions(text);
            string[] tab = t.Split('\n');
            foreach (var line in tab)
            {
                if (line.Trim() != string.Empty)
                {
                    var first_char = line.First();
                    if (first_char >= 'A' && first_char <= 'Z')
                        goupe.sujets.Add(new Sujet(line));
                    else if (first_char == '%')
                    {
                        // One '%' means a single field. Two '%' signs with "201" and "210" expand
                        // a range: "%201 - %210 : Gift" takes the text after the first ':'
                        // ("Gift") and adds ten fields, "%201 : Gift" through "%210 : Gift". Lines
                        // with other counts are ignored.
                        var nbre_sep = Utiles.Calculs.Count_String(line, "%");
                        var sujet = goupe.sujets.Last();
                        if (nbre_sep == 1)
                            sujet.champs.Add(new Champ(line));
                        else if (nbre_sep == 2 && line.Contains("201") && line.Contains("210"))
                        {
                            var text_all = line.Substring(line.IndexOf(':') + 1).Trim();
                            for (int i = 201; i < 211; i++)
                            {
                                sujet.champs.Add(new Champ("%" + i.ToString() + " : " + text_all));
                            }
                        }
                    }
                    else if (first_char >= '0' && first_char <= '9')
                    {
                        var champ = goupe.sujets.Last().champs.Last();
                        champ.options.Add(new Option(line, champ.no));
                    }
                }
            }

        }
        /// <summary>
        /// next1 is filled only while index + 1 &lt; Length - 1, and next2 only while index + 2
        /// &lt; Length - 2. Otherwise they keep the empty values the caller set.
        /// </summary>
        void Set_Next(string[] tab, int index, ref string next1, ref string next2)
        {
            if (index + 1 < tab.Length - 1)
                next1 = tab[index + 1].Trim();
            if (index + 2 < tab.Length - 2)
                next2 = tab[index + 2].Trim();
        }
        void Set_Langue(string line, ref string langue)
        {
            // Only an exact match of the trimmed, lowercased line changes the language.
            if (line == "%<etext>")
                langue = "e";
            else if (line == "%<ftext>")
                langue = "f";
        }
        void Set_Produit(string line, ref string produit)
        {
            // Any line containing "client" sets the product, tested in the order t1, t2, t3, so
            // the first match wins.
            if (line.Contains("client"))
            {
                if (line.Contains("t1"))
                    produit = "T1";
                else if (line.Contains("t2"))
                    produit = "T2";
                else if (line.Contains("t3"))
                    produit = "T3";
            }
        }
        /// <summary>
        /// Joins lines split over two lines. A capitalised line takes a following capitalised or
        /// "(" line. A '%' line takes a capitalised line when a digit line comes next. A digit line
        /// takes a following "(" line. The absorbed line is emptied, so the next step skips it and
        /// the final pass drops it.
        /// </summary>
        string Remove_Exceptions(string file)
        {
            string paragraphe = string.Empty;
            var tab = file.Split('\n');
            for (int i = 0; i < tab.Length; i++)
            {
                string next1 = string.Empty, next2 = string.Empty;
                Set_Next(tab, i, ref next1, ref next2);
                var line1 = tab[i].Trim();
                if (line1 != string.Empty && next1 != string.Empty)
                {
                    char first_char = line1.First();
                    if (first_char >= 'A' && first_char <= 'Z')
                    {
                        if ((next1.First() >= 'A' && next1.First() <= 'Z') || (next1.First() == '('))
                        {
                            tab[i] += " " + tab[i + 1];
                            tab[i + 1] = string.Empty;
                        }
                    }
                    else if (first_char == '%')
                    {
                        // Example: "%12 Amount", "Owed", "1=yes" becomes "%12 Amount Owed"
                        // followed by "1=yes".
                        if (next1.First() >= 'A' && next1.First() <= 'Z' && next2 != string.Empty && next2.First() >= '0' && next2.First() <= '9')
                        {
                            tab[i] += " " + tab[i + 1];
                            tab[i + 1] = string.Empty;
                        }
                    }
                    else if (first_char >= '0' && first_char <= '9')
                    {
                        if (next1.First() == '(')
                        {
                            tab[i] += " " + tab[i + 1];
                            tab[i + 1] = string.Empty;
                        }
                    }
                }

            }
            foreach (var new_line in tab)
            {
                if (new_line.Trim() != string.Empty)
                    paragraphe += new_line + "\n";
            }
            return paragraphe.Trim();
        }
    }
    /// <summary>
    /// One parsed block, tagged with the product, numeric tax year and language in force when it
    /// closed.
    /// </summary>
    class Groupe
    {
        public int taxyear;
        public string product = string.Empty;
        public string language = string.Empty;
        public List<Sujet> sujets = new List<Sujet>();
        public Groupe(string prod, int year, string langue)
        {
            product = prod;
            taxyear = year;
            language = langue;
        }
    }
    /// <summary>
    /// A subject line together with the fields listed under it.
    /// </summary>
    class Sujet
    {
        public string titre = string.Empty;
        public List<Champ> champs = new List<Champ>();
        public Sujet(string title)
        {
            titre = title;
        }

    }
    /// <summary>
    /// Parses a field line. no is the text before the first space; a line with no space makes
    /// Substring throw ArgumentOutOfRangeException. The display text depends on what follows: "1 ="
    /// gives "no=1", a bracketed "$" gives "no&gt;0", a bracket containing "=" also creates
    /// options, and anything else stays plain.
    /// </summary>
    class Champ
    {
        public string no = string.Empty, macro = string.Empty, affichage = string.Empty, description = string.Empty, info = string.Empty;
        public List<Option> options = new List<Option>();

        public Champ(string line)
        {
            int pos = line.IndexOf(' ');
            no = line.Substring(0, pos);
            var rest = line.Substring(pos).Trim();
            if (rest.StartsWith("1 ="))
            {
                affichage = no + "=1 : " + rest;
                return;
            }
            if (rest.Contains("[") && rest.Contains("]"))
            {
                int open = rest.IndexOf('[');
                int close = rest.IndexOf(']');
                string validation = rest.Substring(open + 1, (close - open - 1));
                if (validation == "$")
                {
                    this.affichage = this.no + ">0 : " + rest;
                    return;
                }
                else if (validation.Contains("="))
                {
                    affichage = this.no + " : " + rest;
                    // Example: "%5 Type [1=A,2=B]" gives the options "%5=1 : 1=A" and "%5=2 :
                    // 2=B".
                    var options1 = validation.Split(',');
                    foreach (var item in options1)
                    {
                        options.Add(new Option(item.Split('=').First(), this.no, item));
                    }
                    return;
                }
                else
                {
                    affichage = this.no + " : " + rest;
                    return;
                }
            }
            affichage = this.no + " : " + rest;
        }
        /// <summary>
        /// With options, the result is the field line followed by one line per option info, trimmed
        /// at the end. Without options it is only number and info.
        /// </summary>
        public void Set_Description()
        {
            if (options.Count > 0)
            {
                description = no + " " + info + "\n";
                foreach (var item in options)
                {
                    description += item.info + "\n";
                }
                description = description.Trim();
            }
            else
            {
                description = no + " " + info;
            }
        }
    }
    class Option
    {
        public string affichage = string.Empty, info = string.Empty;
        public Option(string champ, string no, string information)
        {
            affichage = no + "=" + champ + " : " + information;
        }
        /// <summary>
        /// Option from its own line. The value is the text before the first '='. Example: "2=No"
        /// under field "%7" displays "%7=2 : 2=No". A line with no '=' makes Substring throw.
        /// </summary>
        public Option(string line, string champ)
        {
            int pos = line.IndexOf('=');
            affichage = champ + "=" + line.Substring(0, pos) + " : " + line;
        }
    }

    /// <summary>
    /// Splits template text into sections. nbre_open counts unclosed %IF blocks seen by
    /// Is_Condition_Open, which IsTitle uses to ignore titles inside conditions.
    /// </summary>
    public class Modele
    {
        const string IF = "%IF";
        const string ENDIF = "%ENDIF";
        public bool isOpen = false;
        int nbre_open = 0;
        public bool isNew = false;
        public string name = string.Empty;
        public List<Section> lsection = new List<Section>();

        public Modele(string filename, string text, bool isNew)
        {
            name = filename;
            this.isNew = isNew;

            // Any mode tag selects tag-based splitting; the presence of "@END" anywhere then picks
            // the variant.
            if (text.Contains("@BASIC") || text.Contains("@INTERMEDIATE") || text.Contains("@ADVANCED"))
            {
                if (text.Contains("@END"))
                    Create_Section_With_Tags_And_End(text);
                else
                    Create_Sections_With_Tags_No_End(text);
            }
            else
                Create_Section_Default(text);
            // For a new file only the first section (the header) starts checked. For an existing
            // file every section is checked, so Get_Text_From_Model rebuilds the whole text.
            if (isNew)
            {
                if (lsection.Count > 0)
                    lsection[0].isCheck = true;
            }
            else
                foreach (var sec in lsection)
                {
                    sec.isCheck = true;
                }
        }
        /// <summary>
        /// Same splitting, but isNew and every isCheck keep their default false.
        /// </summary>
        public Modele(string filename, string text, string product)
        {
            name = filename;

            if (text.Contains("@BASIC") || text.Contains("@INTERMEDIATE") || text.Contains("@ADVANCED"))
            {
                if (text.Contains("@END"))
                {
                    Create_Section_With_Tags_And_End(text);
                }
                else
                {
                    Create_Sections_With_Tags_No_End(text);
                }
            }
            else
            {
                Create_Section_Default(text);
            }
        }
        void Reset()
        {
            this.isOpen = false;
            this.nbre_open = 0;
        }
        /// <summary>
        /// Cuts at frame lines or title lines that are outside %IF blocks. Is_Condition_Open runs
        /// first so nbre_open reflects the current line.
        /// </summary>
        void Create_Section_No_Tag(string text)
        {
            Reset();
            string[] lines = text.Split('\n');
            string line = string.Empty, nextline = string.Empty, paragraph = string.Empty;
            for (int i = 0; i < lines.Length; i++)
            {
                line = lines[i];
                if (i < lines.Length - 1)
                    nextline = lines[i + 1];
                else
                    nextline = string.Empty;
                Is_Condition_Open(line);
                if (line.StartsWith("%*"))
                {
                    string l = line.Replace("%", "").Replace("*", "").Trim();
                    if (l.StartsWith("-----"))
                    {
                        if (IsTitle(l) || IsTitle(nextline))
                        {
                            Add_Section_With_Tags(ref paragraph, 0);
                        }
                    }
                    else if (l.StartsWith("====="))
                    {
                        if (IsTitle(l) || IsTitle(nextline))
                        {
                            Add_Section_With_Tags(ref paragraph, 0);
                        }
                    }
                    else if (IsTitle(l))
                    {
                        Add_Section_With_Tags(ref paragraph, 0);
                    }
                }
                paragraph += lines[i] + "\n";
            }
        }
        void Create_Section_With_Tags_And_End(string text)
        {
            var paraGraphes = text.Split(new string[] { "%*@END" }, StringSplitOptions.None);
            int index = 0;
            for (int i = 0; i < paraGraphes.Length; i++)
            {
                var paragraph = paraGraphes[i];
                if (paragraph.Trim() != string.Empty)
                {
                    string title = string.Empty;
                    string look = string.Empty;
                    paragraph += "%*@END";
                    var lines = paragraph.Split('\n');
                    if (paragraph.Contains("@BASIC"))
                    {
                        index = 1;
                        look = Array.Find(lines, (x) => x.Contains("@BASIC")).Replace("\r", "");
                        title = look.Replace("%*@BASIC", string.Empty).Trim();
                    }
                    else if (paragraph.Contains("@INTERMEDIATE"))
                    {
                        index = 2;
                        look = Array.Find(lines, (x) => x.Contains("@INTERMEDIATE")).Replace("\r", "");
                        title = look.Replace("%*@INTERMEDIATE", string.Empty).Trim();
                    }
                    else if (paragraph.Contains("@ADVANCED"))
                    {
                        index = 3;
                        look = Array.Find(lines, (x) => x.Contains("@ADVANCED")).Replace("\r", "");
                        title = look.Replace("%*@ADVANCED", string.Empty).Trim();
                    }
                    lsection.Add(new Section(index, title, look, paragraph));
                }
            }
        }
        /// <summary>
        /// Tag lines are not kept. Each tag closes the text gathered so far under the previous
        /// index, which is 0 before the first tag, and the trailing text is closed after the loop.
        /// </summary>
        void Create_Sections_With_Tags_No_End(string text)
        {
            var tab_string = text.Split('\n');
            string paragraph = string.Empty;
            int index = 0;
            for (int i = 0; i < tab_string.Length; i++)
            {
                var line = tab_string[i];

                if (line.Contains("@BASIC"))
                {
                    Add_Section_With_Tags(ref paragraph, index);
                    index = 1;
                }
                else if (line.Contains("@INTERMEDIATE"))
                {
                    Add_Section_With_Tags(ref paragraph, index);
                    index = 2;
                }
                else if (line.Contains("@ADVANCED"))
                {
                    Add_Section_With_Tags(ref paragraph, index);
                    index = 3;
                }
                else
                    paragraph += line + "\n";

            }
            if (paragraph != string.Empty)
                Add_Section_With_Tags(ref paragraph, index);
        }
        /// <summary>
        /// Whitespace-only text is discarded, but the buffer is reset in both cases.
        /// </summary>
        void Add_Section_With_Tags(ref string text, int mode)
        {
            if (text.Trim() != string.Empty)
                lsection.Add(new Section(mode, text));
            text = string.Empty;
        }
        /// <summary>
        /// Counts as a title only outside any %IF block, after dashes and equals signs are removed.
        /// The first character must be uppercase A–Z or one of the char codes 201, 202 or 206, and
        /// the text must not start with the listed note words.
        /// </summary>
        bool IsTitle(string title)
        {
            if (nbre_open == 0)
            {
                title = title.Replace("-", "").Replace("=", "").Trim();
                if (title.Trim() != string.Empty)
                {
                    char firstchar = title.First();
                    if (firstchar >= 'A' && firstchar <= 'Z' || firstchar == 201 || firstchar == 202 || firstchar == 206)
                    {
                        if (title.StartsWith("Note") || title.StartsWith("Remnder") || title.StartsWith("Remember"))
                            return false;
                        else
                            return true;
                    }

                }
            }
            return false;
        }
        /// <summary>
        /// Reads the line from left to right and handles whichever of %IF or %ENDIF comes first,
        /// then cuts the line after it and repeats. Example: "%IF a %ENDIF %IF" gives +1, -1, +1,
        /// so nbre_open rises by one and isOpen becomes true. If nbre_open goes negative, isOpen is
        /// left unchanged.
        /// </summary>
        void Is_Condition_Open(string line)
        {
            int pos_open = 0, pos_close = 0;
            var nb_total = Utiles.Calculs.Count_String(line, IF) + Utiles.Calculs.Count_String(line, ENDIF);
            if (nb_total > 0)
            {
                while (pos_open > -1 || pos_close > -1)
                {
                    pos_open = line.IndexOf(IF);
                    pos_close = line.IndexOf(ENDIF);
                    if (pos_open > -1 && pos_close > -1)
                    {
                        if (pos_open < pos_close)
                        {
                            nbre_open++;
                            line = line.Substring(pos_open + IF.Length);
                        }
                        else
                        {
                            nbre_open--;
                            line = line.Substring(pos_close + ENDIF.Length);
                        }
                    }
                    else if (pos_open > -1)
                    {
                        nbre_open++;
                        line = line.Substring(pos_open + IF.Length);
                    }
                    else if (pos_close > -1)
                    {
                        nbre_open--;
                        line = line.Substring(pos_close + ENDIF.Length);
                    }
                }
                if (nbre_open > 0)
                {
                    isOpen = true;
                }
                else if (nbre_open == 0)
                {
                    isOpen = false;
                }

            }
        }
        /// <summary>
        /// Used when no mode tags exist. The ANSI line starts the header, whose title language
        /// depends on whether "Remember:" appears anywhere in the text. "====" frames give level 1
        /// and "------" frames give level 2. Frames come in pairs, so an odd-numbered frame closes
        /// the current paragraph (even an empty one) and the %* line inside the pair sets the next
        /// title.
        /// </summary>
        void Create_Section_Default(string text)
        {
            var lines = text.Trim().Split('\n');
            string titre = string.Empty;
            string paragraph = string.Empty;
            string look = string.Empty;
            int mode = 0;
            int titleFrames = 0;
            int subjectFrames = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                if (line.StartsWith("%*"))
                {
                    if (line.Contains("ANSI"))
                    {
                        if (text.Contains("Remember:"))
                            titre = "File header (mandatory)";
                        else
                            titre = "Entête du fichier (obligatoire)";
                        look = line;
                        mode = 1;
                    }
                    else if (line.Contains("===="))
                    {
                        titleFrames++;
                        // Example: "%*=====", "%* Income", "%*=====". The first frame closes the
                        // earlier section, "Income" becomes a level-1 title, and the closing frame
                        // (count 2) closes nothing.
                        if (titleFrames % 2 == 1)
                        {
                            lsection.Add(new Section(titre, look, paragraph, mode));
                            paragraph = string.Empty;
                        }
                    }
                    else if (line.Contains("------"))
                    {
                        subjectFrames++;
                        if (subjectFrames % 2 == 1)
                        {
                            lsection.Add(new Section(titre, look, paragraph, mode));
                            paragraph = string.Empty;
                        }
                    }
                    else if (titleFrames % 2 == 1)
                    {
                        titre = Get_Title(line);
                        look = line;
                        mode = 1;
                    }
                    else if (subjectFrames % 2 == 1)
                    {
                        titre = Get_Title(line);
                        look = line;
                        mode = 2;
                    }
                }
                // Appended after any close, so each frame line starts the paragraph of the new
                // section.
                paragraph += line + "\n";
            }
            if (paragraph.Trim().Length > 0)
                lsection.Add(new Section(titre, look, paragraph, mode));

        }

        /// <summary>
        /// Removes every '%' and '*', not only the leading marker.
        /// </summary>
        string Get_Title(string line)
        {
            return line.Replace("%", "").Replace("*", "").Trim();
        }
    }

    /// <summary>
    /// One piece of a template. Tag-based constructors set mode and the frame-based one sets level.
    /// Stored titles always start with one space.
    /// </summary>
    public class Section
    {
        public int mode = 0, level = 0;
        string title = string.Empty, look = string.Empty, paragraph_old = string.Empty, paragraph_new = string.Empty;
        public bool isCheck = false;

        /// <summary>
        /// The title and look are found in the text by Set_title.
        /// </summary>
        public Section(int mode, string text)
        {
            this.mode = mode;
            paragraph_old = text.Trim();
            Set_title();
        }
        public Section(int mode, string title, string look, string paragraph)
        {
            this.mode = mode;
            this.title = title;
            this.look = look;
            paragraph_old = paragraph;
            if (!title.StartsWith(" "))
                this.title = " " + title;
        }
        public Section(string title, string look, string paragraph, int level)
        {
            this.level = level;
            this.title = title;
            this.look = look;
            paragraph_old = paragraph;
            if (!title.StartsWith(" "))
                this.title = " " + title;
        }
        /// <summary>
        /// Takes the first %* line whose stripped text is not a frame and starts with A–Z or char
        /// code 201. The title gets a leading space, and look keeps the trimmed original line. If
        /// no line qualifies, both stay empty.
        /// </summary>
        void Set_title()
        {
            string[] tab = paragraph_old.Split('\n');
            foreach (var line in tab)
            {
                string cleanline = line.Trim();
                if (cleanline.StartsWith("%*"))
                {
                    string cleanled_title = cleanline.Replace("%", "").Replace("*", "").Trim();
                    if (cleanled_title.Trim() != string.Empty && !cleanled_title.StartsWith("-----") && !cleanled_title.StartsWith("======="))
                    {
                        char firsttitlechar = cleanled_title.First();
                        if (firsttitlechar >= 'A' && firsttitlechar <= 'Z')
                        {
                            cleanled_title = " " + cleanled_title;
                            title = cleanled_title;
                            look = cleanline;
                            return;
                        }
                        else if (firsttitlechar == 201)
                        {
                            cleanled_title = " " + cleanled_title;
                            title = cleanled_title;
                            look = cleanline;
                            return;
                        }
                    }

                }
            }
        }

        public string Get_Title()
        {
            return title;
        }
        public string Get_Look()
        {
            return look;
        }
        public string Get_Old()
        {
            return paragraph_old;
        }
        /// <summary>
        /// Empty until Set_New is called; Get_Text_From_Model then falls back to the original
        /// paragraph.
        /// </summary>
        public string Get_New()
        {
            return paragraph_new;
        }
        public void Set_New(string paragraph)
        {
            paragraph_new = paragraph;
        }
    }


}

using System;
using BralaRia.Utiles;

namespace BralaRia.Doc
{
    /// <summary>Classe permettant de colorier la syntaxe d'un document selon les cas rencontrés.</summary>
    internal class Colorer
    {
        /// <summary>
        /// Colour table order fixes the RTF indices used below: cf1 text, cf2 name, cf3 element,
        /// cf4 refer, cf5 comment, cf6 tags; cf0 is the default colour.
        /// </summary>
        private static readonly System.Drawing.Color COLOR_NAME = System.Drawing.Color.Blue,
            COLOR_COMMENT = System.Drawing.Color.Green,
            COLOR_ELEMENT = System.Drawing.Color.Red,
            COLOR_REFER = System.Drawing.Color.Purple,
            COLOR_TEXT = System.Drawing.Color.Black,
            COLOR_TAGS = System.Drawing.Color.DarkBlue;

        #region Generic functions
        /// <summary>
        /// Builds one RTF string from template text; each input line becomes one paragraph ending
        /// with cf0 so a colour never carries into the next line.
        /// </summary>
        public static string Color_Document(string document, string fontname)
        {
            string txt = Get_Top_Information(fontname);

            // Splitting on '\n' alone leaves any '\r' at the end of each line inside the output
            // text.
            string[] lines = document.Split('\n');

            foreach (string line in lines)
            {
                // Characters past ASCII go in as RTF escapes: an RTF reader that takes the text as
                // ASCII (Mono's) would turn them into '?'. '\\', '{' and '}' are RTF syntax (an
                // image line "{path}" would become a group) and are escaped too.
                string str = string.Concat(System.Linq.Enumerable.Select(line, c => c > 127 ? "\\u" + (short)c + "?" : c == '\\' || c == '{' || c == '}' ? "\\" + c : c.ToString()));

                // Markup is replaced before the percent passes, so tag names inserted here are
                // already coloured when placeholders are processed.
                str = Color_Bold_Italic_Underline(str);

                if (str.Contains("%"))
                {
                    // A line holding "%*" is treated wholly as a comment and its other percent
                    // fields are not coloured.
                    if (str.Contains("%*"))
                        str = Color_Comments(str);
                    else
                        str = Color_Percent(str);
                }

                txt += str + "\\cf0\\par ";
            }

            return txt;
        }

        private static string Get_Top_Information(string fontname)
        {
            // The font name is appended directly after fcharset0 with no separating space.
            return @"{\rtf1\ansi\ansicpg1252\deff0\deflang3084{\fonttbl{\f0\fnil\fcharset0" + fontname + ";}}" + @"{\colortbl;" +
                SetColor(COLOR_TEXT) +
                SetColor(COLOR_NAME) +
                SetColor(COLOR_ELEMENT) +
                SetColor(COLOR_REFER) +
                SetColor(COLOR_COMMENT) +
                SetColor(COLOR_TAGS) +
                @"\red5\green5\blue5;}" +
                @"\viewkind4\uc1\f0\cf0\fs24\pard ";
        }

        private static string SetColor(System.Drawing.Color c)
        {
            // Writes one colortbl entry, e.g. Blue gives \red0\green0\blue255;.
            return "\\red" + c.R.ToString() + "\\green" + c.G.ToString() + "\\blue" + c.B.ToString() + ";";
        }
        #endregion

        /// <summary>
        /// Ajoute le Bold, italic ou underline si nécessaire
        /// </summary>
        private static string Color_Bold_Italic_Underline(string line)
        {
            // Only upper and lower case of each tag are matched; mixed forms are left as text. The
            // angle brackets stay visible while the letter takes colour 6.
            line = line.Replace("<B>", "<\\cf6 B\\cf0 >\\b ");
            line = line.Replace("<b>", "<\\cf6 b\\cf0 >\\b ");
            line = line.Replace("</B>", "\\b0 <\\cf6 /B\\cf0 >");
            line = line.Replace("</b>", "\\b0 <\\cf6 /b\\cf0 >");
            line = line.Replace("<I>", "<\\cf6 I\\cf0 >\\i ");
            line = line.Replace("<i>", "<\\cf6 i\\cf0 >\\i ");
            line = line.Replace("</I>", "\\i0 <\\cf6 /I\\cf0 >");
            line = line.Replace("</i>", "\\i0 <\\cf6 /i\\cf0 >");
            line = line.Replace("<U>", "<\\cf6 U\\cf0 >\\ul ");
            line = line.Replace("<u>", "<\\cf6 u\\cf0 >\\ul ");
            line = line.Replace("</U>", "\\ul0 <\\cf6 /U\\cf0 >");
            line = line.Replace("</u>", "\\ul0 <\\cf6 /u\\cf0 >");
            return line;
        }

        /// <summary>Méthode permettant de mettre en couleur les lignes de type Commentaire</summary>
        private static string Color_Comments(string line)
        {
            // Only a colour switch is inserted before "%*"; the comment colour lasts to the line
            // end, where Color_Document resets it.
            return Replace_Start(line, "%*", "\\cf5 ");
        }

        /// <summary>Méthode permettant de mettre en couleur les lignes de type %Element</summary>
        private static string Color_Percent(string line)
        {
            // One percent sign takes the single-field path; two or more scan every occurrence.
            if (Calculs.Count_String(line, "%") == 1)
                line = Color_One_Percent(line);
            else
                line = Color_All_Percent(line);

            return line;
        }

        /// <summary>
        /// Méthode permettant de mettre en couleur les cas ou il n'y a qu'un seul % par ligne
        /// </summary>
        /// <param name="line">Ligne à traiter</param>
        private static string Color_One_Percent(string line)
        {
            int pos = line.IndexOf("%");
            string referrername = Calculs.Get_Field_Number(line, pos + 1);
            string tagsname = Calculs.Get_Tags_Name(line, pos + 1);

            // A tag name takes precedence over a field number found at the same position.
            if (tagsname != string.Empty)
            {
                tagsname = '%' + tagsname;
                line = Replace_Both(line, tagsname, "\\cf6 ", "\\cf0 ");
            }
            else if (referrername != string.Empty)
            {
                referrername = '%' + referrername;
                line = Replace_Both(line, referrername, "\\cf3 ", "\\cf0 ");
            }

            return line;
        }

        /// <summary>
        /// Méthode permettant de mettre en couleur les cas ou il n'y a plius d'un % par ligne
        /// </summary>
        /// <param name="line">Ligne à traiter</param>
        private static string Color_All_Percent(string line)
        {
            System.Collections.Generic.List<string> tags_name = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> refer_name = new System.Collections.Generic.List<string>();

            for (int i = 0; i < line.Length; ++i)
            {
                if (line[i] == '%')
                {
                    string referrername = Calculs.Get_Field_Number(line, i + 1);
                    string tagsname = Calculs.Get_Tags_Name(line, i + 1);

                    if (referrername != string.Empty)
                        refer_name.Add('%' + referrername);

                    if (tagsname != string.Empty)
                        tags_name.Add('%' + tagsname);
                }
            }

            // Sorted by length and tried longest first at each position so that a short field like
            // "%1" is not matched inside a longer "%12".
            refer_name = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(refer_name, x => x.Length));

            // Replace affects every occurrence, so a name listed twice gets wrapped twice.
            foreach (string tags in tags_name)
                line = Replace_Both(line, tags, "\\cf6 ", "\\cf0 ");

            if (refer_name.Count > 0)
            {
                refer_name.Reverse();
                string pattern = string.Join("|", refer_name.ConvertAll(x => System.Text.RegularExpressions.Regex.Escape(x)).ToArray());
                line = System.Text.RegularExpressions.Regex.Replace(line, pattern, m => "\\cf3 " + m.Value + "\\cf0 ");
            }

            return line;
        }

        #region Replace Word With Word + Color
        private static string Replace_Both(string text, string word, string col1, string col2)
        {
            // Wraps every occurrence of word, not just the first.
            return text.Replace(word, col1 + word + col2);
        }

        private static string Replace_Start(string text, string word, string color)
        {
            return text.Replace(word, color + word);
        }

        private static string Replace_End(string text, string word, string color)
        {
            return text.Replace(word, word + color);
        }
        #endregion

    }
}

using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BralaRia.Forms;
using BralaRia.Static;

namespace BralaRia.Utiles
{
    /// <summary> Text and list helpers of the editor </summary>
    public static class Calculs
    {
        /// <summary> Tags of the letter language that follow a '%' (fields are digits) </summary>
        static readonly string[] TAGS = { "TM", "BM", "LM", "RM", "NL", "NP", "CP", "IF", "ELSE", "ENDIF", "AND", "OR" };

        /// <summary>
        /// Number of times look occurs in text, a hit starting one character after the previous
        /// one, as Get_Index_From_The_Current_Treeview_Node walks them.
        /// </summary>
        public static int Count_String(string text, string look)
        {
            int n = 0;
            if (string.IsNullOrEmpty(look))
                return n;
            for (int i = text.IndexOf(look); i > -1; i = text.IndexOf(look, i + 1))
                n++;
            return n;
        }

        /// <summary> Sample names (file names without extension) of samples\EN or samples\FR </summary>
        public static List<string> Get_All_Sample(DTClientLettre.Language language)
        {
            string dir = Path.Combine(CtlVariables.FilesAndPath.Samples, language.ToString());
            if (!Directory.Exists(dir))
                return new List<string>();
            return Directory.GetFiles(dir).Select(Path.GetFileNameWithoutExtension).OrderBy(x => x).ToList();
        }

        /// <summary> The tax-year folders of the letter variables, oldest first </summary>
        public static List<string> Get_All_Years()
        {
            if (!Directory.Exists(CtlVariables.FilesAndPath.Letter_Vars))
                return new List<string>();
            return Directory.GetDirectories(CtlVariables.FilesAndPath.Letter_Vars).Select(Path.GetFileName)
                .Where(x => Get_Int(x) > 0).OrderBy(x => x).ToList();
        }

        /// <summary> The digits that follow position index, for "%123x" at 1: "123" </summary>
        public static string Get_Field_Number(string line, int index)
        {
            int end = index;
            while (end < line.Length && char.IsDigit(line[end]))
                end++;
            return index < line.Length ? line.Substring(index, end - index) : string.Empty;
        }

        /// <summary> The tag (IF, ENDIF, NL...) written at position index, or an empty string </summary>
        public static string Get_Tags_Name(string line, int index)
        {
            int end = index;
            while (end < line.Length && line[end] >= 'A' && line[end] <= 'Z')
                end++;
            string tag = index < line.Length ? line.Substring(index, end - index) : string.Empty;
            return TAGS.Contains(tag) ? tag : string.Empty;
        }

        /// <summary> The search of the variable tree ignores case and accents </summary>
        public static string Get_Find_For_TreeVariable(string text)
        {
            return Remove_All_Accents(text.Trim().ToLowerInvariant());
        }

        /// <summary> The number written in the text (a year, a tree key), 0 when there is none </summary>
        public static int Get_Int(string text)
        {
            int.TryParse(text?.Trim(), out int n);
            return n;
        }

        /// <summary> "2023" gives "23" </summary>
        public static string Get_Year_Last_Two_Digits(string taxyear)
        {
            return taxyear.Length > 2 ? taxyear.Substring(taxyear.Length - 2) : taxyear;
        }

        /// <summary> "Élément" gives "Element"; the length stays the same </summary>
        public static string Remove_All_Accents(string text)
        {
            var sb = new StringBuilder();
            foreach (char c in text.Normalize(NormalizationForm.FormD))
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// How many nodes of the tree already carry look as their key: the new node's marker is
        /// that occurrence of look in the text (0 for the first).
        /// </summary>
        public static int SetTreeImageIndex(TreeView tree, string look)
        {
            int n = 0;
            foreach (TreeNode node in tree.Nodes)
            {
                if (node.ImageKey == look) n++;
                foreach (TreeNode child in node.Nodes)
                    if (child.ImageKey == look) n++;
            }
            return n;
        }
    }
}

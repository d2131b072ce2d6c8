using System;
using System.Collections.Generic;
using Global = BralaRia.Static.CtlVariables.Global;

namespace BralaRia.Search
{
    /// <summary>
    /// Positions of a search term in the letter, following the options Match case
    /// (Global.SEARCH_CASSE) and Match whole word only (Global.SEARCH_WORDONLY).
    /// </summary>
    public class Find
    {
        /// <summary> Without Match case, text and term are compared in lower case (same length) </summary>
        public string Clean_Text(string text)
        {
            if (text == null || Global.SEARCH_CASSE)
                return text;
            return text.ToLowerInvariant();
        }

        /// <summary> Every match, left to right, a match starting after the previous one ends </summary>
        public List<int> Index_Get_All(string text, string search)
        {
            var list = new List<int>();
            int i = text.IndexOf(search, StringComparison.Ordinal);
            while (i > -1)
            {
                if (!Global.SEARCH_WORDONLY || Is_Word(text, i, search.Length))
                {
                    list.Add(i);
                    i += search.Length;
                }
                else
                    i++;
                i = i < text.Length ? text.IndexOf(search, i, StringComparison.Ordinal) : -1;
            }
            return list;
        }

        public int Index_Get_Count(string text, string search)
        {
            return Index_Get_All(text, search).Count;
        }

        /// <summary> The first match at or after start, -1 when there is none </summary>
        public int Index_Get_Next(string text, string search, int start)
        {
            foreach (int i in Index_Get_All(text, search))
                if (i >= start)
                    return i;
            return -1;
        }

        /// <summary> The last match that starts before start, -1 when there is none </summary>
        public int Index_Get_Previous(string text, string search, int start)
        {
            int found = -1;
            foreach (int i in Index_Get_All(text, search))
                if (i < start)
                    found = i;
            return found;
        }

        /// <summary> No letter or digit just before or just after the match </summary>
        static bool Is_Word(string text, int index, int length)
        {
            bool before = index == 0 || !char.IsLetterOrDigit(text[index - 1]);
            bool after = index + length >= text.Length || !char.IsLetterOrDigit(text[index + length]);
            return before && after;
        }
    }
}

/*
 * Gives import helpers that read values from the lines of a split XML document, compare employers,
 * strip SecondTitulaire blocks, pick an option code for a group and merge duplicate entries. Box_O
 * and CodeRensCompl read table lines next to the caller's index. Only CodeRensCompl moves that
 * index forward, so the caller skips the line it consumed.
 */
using System.Collections.Generic;
using SynoTec.Utiles;
using SynoTec.Kw;

namespace SynoTec.Importation
{
    public static class Fcts
    {
        public static void Box_O(ref Element p, ref int index, string[] table)
        {
            // For index 0 or 1, before is empty. At the last index, after is empty.
            string before = index - 1 > 0 ? table[index - 1] : string.Empty;
            string after = index + 1 < table.Length ? table[index + 1] : string.Empty;

            // This counts '<' by how much shorter the string gets when they are removed.
            // "<MontantCaseO>12.00</MontantCaseO>" gives 2, so only a line with one open and one
            // close tag qualifies. The line before is tried before the line after.
            int nbTagsBefore = before.Length - before.Replace("<", "").Length;
            int nbTagsAfter = after.Length - after.Replace("<", "").Length;

            if (before != string.Empty && before.ToLower().Contains("<montantcaseo>") && nbTagsBefore == 2)
            {
                p.value = Tools.GetXmlInfo(before, ">", "<");
            }
            else if (after != string.Empty && after.ToLower().Contains("<montantcaseo>") && nbTagsAfter == 2)
            {
                p.value = Tools.GetXmlInfo(after, ">", "<");
            }
        }

        public static void CodeRensCompl(ref Element p, ref int index, string[] table)
        {
            if(index + 1 < table.Length)
            {
                string after = table[index + 1];
                if (after.ToLower().Contains("<donneerenscompl>"))
                {
                    p.value = Tools.GetXmlInfo(after, ">", "<");
                    // Moves the caller's index past the consumed line so that line is not parsed
                    // again.
                    index += 1;
                }
            }
        }

        public static bool IsSameEmployer(List<Client> l1, List<Client> l2)
        {
            // Only the first client of each list is compared, and an empty list yields false.
            if(l1.Count > 0 && l2.Count > 0 && l1[0].employername == l2[0].employername)
            {
                return true;
            }
            return false;
        }

        public static string RemoveSecondTitulaire(string text)
        {
            string open = "<SecondTitulaire>";
            string close = "</SecondTitulaire>";
            if (text.Contains(open))
            {
                // Each pass cuts from the first opening tag through the end of the first closing
                // tag, and repeats until no opening tag remains.
                while (text.Contains(open))
                {
                    int start = text.IndexOf(open);
                    int end = text.IndexOf(close);
                    text = text.Remove(start, (end + close.Length) - start);
                }
            }
            return text;
        }


        public static string SetOption(string groupe, string doc)
        {
            string option = "";
            if (groupe == "T5")
            {
                option = "3";
                string currency = string.Empty;
                if (doc.Contains("<fgn_crcy_ind>"))
                {
                    currency = Tools.GetInfoBetweenTags(doc, "<fgn_crcy_ind>", "</fgn_crcy_ind>");
                }
                else if (doc.Contains("<DeviseEtrangere>"))
                {
                    currency = Tools.GetInfoBetweenTags(doc, "<DeviseEtrangere>", "</DeviseEtrangere>");
                }
                // T5 defaults to option 3 and becomes 12 only when the currency tag holds exactly
                // "USD". Groups other than T5 and T3 get an empty string.
                if(currency == "USD")
                {
                    option = "12";
                }
            }
            else if (groupe == "T3")
            {
                option = "1";
            }
            return option;
        }
        public static void Footnotes_Option_133(string groupe, List<Client> lque)
        {
            if (groupe == "T4")
            {
                foreach(var client in lque)
                {
                    int indexFirst = client.list_info.FindIndex(x => x.id == "12512" && x.enu == "E54" && x.option == "113");
                    int indexLast = client.list_info.FindLastIndex(x => x.id == "12512" && x.enu == "E54" && x.option == "113");

                    // With matches at positions 2, 5 and 8, the values at 2 and 8 are summed into
                    // 2 and position 8 is removed. Position 5 stays as it was.
                    if(indexFirst > -1 && indexLast > -1 && indexFirst != indexLast)
                    {
                        client.list_info[indexFirst].value = Calculs.SumValueFromString(client.list_info[indexFirst].value, client.list_info[indexLast].value);
                        client.list_info.RemoveAt(indexLast);
                    }
                }
            }
        }
    }
}

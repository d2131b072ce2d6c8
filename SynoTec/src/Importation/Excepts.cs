/*
 * Adjusts imported client entries for two special cases. One method checks an incoming element
 * against the entries with ids 15633 and 15634 in a client's list_info. When the values disagree,
 * it tags the element as an alternate and inserts it after the entry that shares its id. The other
 * method rewrites an option in one list when a matching entry in a second list carries option 113.
 */
using System.Collections.Generic;
using SynoTec.Forms;
using SynoTec.Utiles;
using SynoTec.Kw;

namespace SynoTec.Importation
{
    public static class Excepts
    {
        public static void ExeptionCaseO_OptionRJ(Client c, Element e)
        {
            bool readOnly_B = c.list_info.Exists(x => x.id == "15633");
            bool readOnly_F = c.list_info.Exists(x => x.id == "15634");

            bool altj = false;

            if (readOnly_B)
            {
                
                Element B = c.list_info.Find(x => x.id == "15633");
                if (readOnly_F)
                {
                    Element F = c.list_info.Find(x => x.id == "15634");

                    // When both entries exist, their sum is compared with e.value parsed and
                    // reformatted to two decimals, so "7.5" is compared as "7.50". When only one
                    // exists, the raw strings are compared.
                    if (Calculs.SumValueFromString(B.value, F.value) != Calculs.StringToDouble(e.value).ToString("F2"))
                    {
                        altj = true;
                    }
                } 
                else if(B.value != e.value)
                {
                    altj = true;
                }
                
            } else if (readOnly_F)
            {
                Element F = c.list_info.Find(x => x.id == "15634");
                if (F.value != e.value)
                {
                    altj = true;
                }
                // e takes F's id so the FindIndex below finds F. In the other cases e keeps its
                // own id and is inserted only if list_info already holds that id.
                e.id = F.id;
            }
            if (altj)
            {
                int index = c.list_info.FindIndex(x => x.id == e.id);
                // The index was found before this suffix is added, so the lookup used the
                // unsuffixed id.
                e.id += "..J1";
                e.altj = true;

                // An alternate is inserted right after the matched entry; if none matches, the
                // element is not added at all.
                if (index > -1)
                {
                    c.list_info.Insert(index + 1, e);
                }
            }
        }

        public static void Exception_Footnotes_33_113(List<Element> lfed, List<Element> lque)
        {
            // Only the first matching entry in each list is checked, and only the lfed entry
            // changes, from option 33 to 113.
            int indexFed = lfed.FindIndex(x => x.id == "12512" && x.enu == "E54" && x.option == "33");
            int indexQue = lque.FindIndex(x => x.id == "12512" && x.enu == "E54" && x.option == "113");
            if (indexFed > -1 && indexQue > -1)
            {
                lfed[indexFed].option = "113";
            }
        }
    }
}

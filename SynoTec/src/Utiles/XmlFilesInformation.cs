using SynoTec.Forms;
using SynoTec.Kw;
using System.Collections.Generic;

namespace SynoTec.Utiles
{
    /// <summary>
    /// All xml in one list
    /// </summary>
    public static class XmlFilesInformation
    {
        /// <summary>
        /// Create a List of group (info 2017 from Xml t4 )
        /// </summary>
        /// <returns></returns>
        public static List<Group> SetAllXmlLists(MainForm f1)
        {
            var xmlgroup = new List<Group>();

            // Every item in the year list must be a string holding a number; Convert.ToInt16
            // throws otherwise.
            foreach (var cboYear in f1.cboTaxYear.Items)
            {
                int year = System.Convert.ToInt16((string)cboYear);

                // Six groups per year in a fixed order, federal first then Quebec: T4/RL1_T4,
                // T5/RL3, T3/RL16.
                xmlgroup.Add(SetInformationGroup(f1.Allslips, year, "T4", "T4"));
                xmlgroup.Add(SetInformationGroup(f1.Allslips, year, "T4", "RL1_T4"));

                xmlgroup.Add(SetInformationGroup(f1.Allslips, year, "T5", "T5"));
                xmlgroup.Add(SetInformationGroup(f1.Allslips, year, "T5", "RL3"));

                xmlgroup.Add(SetInformationGroup(f1.Allslips, year, "T3", "T3"));
                xmlgroup.Add(SetInformationGroup(f1.Allslips, year, "T3", "RL16"));
            }
            return xmlgroup;
        }

        /// <summary>
        /// Information Group 
        /// </summary>
        /// <param name="lgroup"></param>
        /// <param name="taxyear"></param>
        /// <param name="slipgroup"></param>
        /// <param name="slipname"></param>
        /// <returns></returns>
        private static Group SetInformationGroup(List<Group> lgroup, int taxyear, string slipgroup, string slipname)
        {
            // The path is XML folder\year\slipname.xml; a missing or bad file gives a null keyword
            // list.
            var l1 = Ouvrir.Xml_Openkeywords(Vars.PATH + @"\" + taxyear + @"\" + slipname + ".xml");

            var itm = new Group(taxyear, slipgroup, slipname, l1);

            // Name of file
            // RL 1 from file RL-1
            if (slipname.Contains("RL1_"))
            {
                // Both "RL1_..." names map to the single name "RL-1".
                itm.rlname = "RL-1";
            }
            else if (slipname.Contains("RL") && !slipname.Contains("-"))
            {
                // A dash goes after the "L": "RL3" gives "RL-3", "RL16" gives "RL-16".
                itm.rlname = slipname.Insert(slipname.IndexOf("L") + 1, "-");
            }

            return itm;
        }
    }
}

using System.Collections.Generic;

namespace SynoTec.Kw
{
    /// <summary>
    /// The keyword list for one slip file in one tax year.
    /// </summary>
    public class Group
    {
        // the year
        public int year; 

        // name in the log file
        public string fullname  = string.Empty; 

        // t4 or t5
        public string groupe    = string.Empty; 

        // RL-1, RL-3 or RL-16: the name of a Quebec slip (empty for a federal one)
        public string rlname    = string.Empty;

        // my list
        public List<Keyword> lkeywords = new List<Keyword>(); 

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="year">2017</param>
        /// <param name="slipgroup">t4 or t5 designation</param>
        /// <param name="slipname">t4, rl1_t4, t5, rl3 ...</param>
        /// <param name="list">the keywords</param>
        public Group(int year, string slipgroup, string slipname, List<Keyword> list)
        {
            // rlname is not set here; SetInformationGroup fills it for Quebec slips.
            this.year       = year;
            fullname        = slipname;
            groupe          = slipgroup;
            // The list is kept as given, and it may be null when its XML file could not be read.
            lkeywords       = list;
        }
    }
}

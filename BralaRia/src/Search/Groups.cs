using System.Collections.Generic;

namespace BralaRia.Search
{
    /// <summary> One hit of a search: where it starts and the text found </summary>
    public class Found
    {
        public int index;
        public string Expression = string.Empty;
    }

    /// <summary>
    /// The hits of one "find all" in one file, as the results tree shows them: a group node
    /// (GroupName), under it the file (ParentName), under it one node per hit (LEF, same order).
    /// </summary>
    public class Groups
    {
        static int counter;

        public string GroupName;
        public string ParentName;
        /// <summary> The term searched; a hit selects this length </summary>
        public string Expression;
        public string Path;
        /// <summary> The hit last opened from the tree </summary>
        public int TreeIndex;
        public bool isTitle;
        public List<Found> LEF = new List<Found>();

        public Groups(string Path, string rtf, List<int> list, string search)
        {
            counter++;
            GroupName = "groupe" + counter;
            ParentName = "parent" + counter;
            this.Path = Path;
            Expression = search;
            foreach (int i in list)
                LEF.Add(new Found { index = i, Expression = rtf.Substring(i, search.Length) });
        }
    }
}

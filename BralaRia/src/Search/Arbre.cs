using System.Drawing;
using System.Windows.Forms;
using BralaRia.Forms;

namespace BralaRia.Search
{
    /// <summary> Writes a search's hits into the results tree of the main window </summary>
    public class Arbre
    {
        readonly DTClientLettre f;

        public Arbre(DTClientLettre form)
        {
            f = form;
        }

        /// <summary> The group node, first in the tree, titled with the search and its count </summary>
        public TreeNode Add_Groupe(Groups Gr, string titre)
        {
            var node = new TreeNode(titre) { Name = Gr.GroupName, NodeFont = new Font(f.treeSearch.Font, FontStyle.Bold) };
            f.treeSearch.Nodes.Insert(0, node);
            return node;
        }

        /// <summary> Under the group, the file; under it one node per hit: its line number and line </summary>
        public void Add_Parent(TreeNode node, Groups Gr)
        {
            string text = f.rtb1.Text;
            string[] lines = text.Split('\n');
            var parent = node.Nodes.Add(Gr.ParentName, string.IsNullOrEmpty(Gr.Path) ? f.doc.Filename : Gr.Path);
            for (int i = 0; i < Gr.LEF.Count; i++)
            {
                int line = text.Substring(0, Gr.LEF[i].index).Split('\n').Length;
                parent.Nodes.Add("hit" + i, line + ": " + lines[line - 1].Trim());
            }
            node.ExpandAll();
        }
    }
}

using System.IO;
using System.Linq;
using System.Text;
using BralaRia.Doc;
using BralaRia.Static;
using BralaRia.Utiles;

namespace BralaRia.Forms
{
    public partial class DTClientLettre
    {
        /// <summary>
        /// Renders the letter being edited for the chosen sample into HTML pages in the temporary
        /// folder, listed in lpreviewPage for rtb2. False when there is no letter.
        /// </summary>
        private bool GenerateClientLetter()
        {
            if (rtb1.Text == string.Empty)
                return false;
            // The samples follow the letter's language, as Populate_Sample does.
            string language = Path.GetExtension(doc.Filename).ToUpper().Contains("F") ? Language.FR.ToString() : Language.EN.ToString();
            string sample = Path.Combine(CtlVariables.FilesAndPath.Samples, language, cBoxSample.Text + ".txt");
            var pages = Preview.Render(rtb1.Text, Preview.Read_Sample(Utility.Open_File(sample)));

            string folder = Path.Combine(Path.GetTempPath(), "BralaRia");
            Directory.CreateDirectory(folder);
            foreach (string old in Directory.GetFiles(folder, "page*.html"))
                File.Delete(old);
            lpreviewPage = pages.Select((page, i) => Path.Combine(folder, "page" + (i + 1) + ".html")).ToList();
            for (int i = 0; i < pages.Count; i++)
                File.WriteAllText(lpreviewPage[i], pages[i], Encoding.UTF8);
            return true;
        }
    }
}

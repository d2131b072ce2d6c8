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
        /// folder, listed in lpreviewPage for webPreview. False when there is no letter.
        /// </summary>
        private bool GenerateClientLetter()
        {
            if (rtb1.Text == string.Empty)
                return false;
            // The sample's name tells its folder (English first), whichever list the combo holds.
            Language language = lSamplesEN.Contains(cBoxSample.Text) ? Language.EN : Language.FR;
            string sample = Path.Combine(CtlVariables.FilesAndPath.Samples, language.ToString(), cBoxSample.Text + ".txt");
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

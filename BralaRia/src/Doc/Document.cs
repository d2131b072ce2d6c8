/*
 * Tracks one open document: its path parts, tab title and text, with unsaved edits detected by
 * comparing the current text against the last saved text in Oldtext. Update_Title derives
 * isChanged and the " *" title mark from that comparison, and Save and Save_As reset the baseline
 * so the mark clears.
 */
using System.IO;

namespace BralaRia.Doc
{
    /// <summary>
    /// Document sous le format RTF et texte pour la prise en charge de plusieurs documents
    /// </summary>
    public class Document
    {
        public bool isChanged = false;
        public bool isNew = false;

        public string Extension = string.Empty;
        public string Fullpath = string.Empty;
        public string Filename = string.Empty;
        public string Pagetitle = string.Empty;
        public string Oldtext = string.Empty;
        public string Curtext = string.Empty;


        public Document()
        {
        }

        /// <summary>
        /// Oldtext stays empty here, so any non-empty text counts as changed on the first
        /// Update_Title.
        /// </summary>
        public Document(string filename, string text, bool isnew)
        {
            this.Curtext = text;
            this.isNew = isnew;
            this.Set_Filename(filename);
        }

        /// <summary>
        /// Text loaded from a path is both baseline and current, so the document starts unchanged.
        /// </summary>
        public Document(string path, string text)
        {
            this.Oldtext = text;
            this.Curtext = this.Oldtext;
            this.Set_Path(path);
        }

        public void Set_Path(string path)
        {
            this.Fullpath = path;
            this.Filename = Path.GetFileName(path);
            this.Extension = Path.GetExtension(path);
            this.Pagetitle = this.Filename;
        }

        public void Set_Filename(string filename)
        {
            this.Fullpath = string.Empty;
            this.Filename = filename;
            this.Extension = Path.GetExtension(filename);
            this.Pagetitle = this.Filename;
        }

        public string Update_Title(string text)
        {
            this.Curtext = text;
            
            if (this.Oldtext != this.Curtext)
            {
                this.isChanged = true;
                // The " *" suffix is added only once, however many edits follow.
                this.Pagetitle = !this.Pagetitle.Contains("*") ? this.Pagetitle + " *" : this.Pagetitle;
            }
            else
            {
                this.isChanged = false;
                this.Pagetitle = this.Pagetitle.Contains("*") ? this.Pagetitle.Replace("*", "").Trim() : this.Pagetitle;
            }
            
            return this.Pagetitle;
        }

        public void Save(string text)
        {
            this.Oldtext = text;
            // Oldtext is set before Update_Title so both texts match and the star is removed.
            this.Update_Title(text);
            this.isNew = false;
        }

        public void Save_As(string newpath, string text)
        {
            FileInfo f = new FileInfo(newpath);

            this.Pagetitle = f.Name;
            this.Filename = f.Name;
            this.Fullpath = f.FullName;
            // Unlike Set_Path, this keeps the extension lowercase without its dot: "Notes.TXT"
            // gives "txt".
            this.Extension = f.Extension.ToLower().Replace(".", "");
            this.Save(text);
        }
    }
}

/*
 * Describes one keyword definition loaded from the per-year XML files through XmlSerializer. The
 * long constructor trims every text field, turns null into empty, and sets altj from a yes/no
 * flag.
 */
using System;

namespace SynoTec.Kw
{
    [Serializable]
    public class Keyword
    {
        public bool altj;
        public string tag = string.Empty;
        public string name = string.Empty;
        public string id = string.Empty;
        public string groupe = string.Empty;
        public string option = string.Empty;
        public string value = string.Empty;
        public string enu = string.Empty;
        public string description = string.Empty;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor when Xml_Openkeywords reads a
        /// List&lt;Keyword&gt;.
        /// </summary>
        public Keyword() { }
        public Keyword(string tag, string name, string groupe, string id, string enu, string option, string value, string description, string alt)
        {
            this.tag = tag != null ? tag.Trim() : string.Empty;
            this.name = name != null ? name.Trim() : string.Empty;
            this.groupe = groupe != null ? groupe.Trim() : string.Empty;
            this.id = id != null ? id.Trim() : string.Empty;
            this.enu = enu != null ? enu.Trim() : string.Empty;
            this.option = option != null ? option.Trim() : string.Empty;
            this.value = value != null ? value.Trim() : string.Empty;
            this.description = description != null ? description.Trim() : string.Empty;
            // altj becomes true only for "yes" in any letter case; a null alt leaves it false.
            if (alt != null)
                altj = alt.ToLower() == "yes";
        }
    }
}

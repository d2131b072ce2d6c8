/*
 * Base for the T3, T4 and T5 request builders: Top writes the XML header and opens CLIENT and
 * KEYWORDS, the subclass appends KW lines built from kw_start, kw_middl and kw_endin, and Bottom
 * closes them in reverse order. Top also refills the info field with a readable summary in the
 * program language, using GetDescription to turn each element description into a label.
 */
using System;
using SynoTec.Kw;
using SynoTec.Utiles;
using System.Linq;

namespace SynoTec.Request
{
    /// <summary>
    /// This class is to create the request for a import in Lanrano, based on the element
    /// displayed on the datagrid (Keywords)
    /// </summary>
    public class Request_All
    {
        #region Variables

        /// <summary>
        /// Rebuilt from empty on each Top call, so it holds only the last client requested.
        /// </summary>
        public string info = string.Empty;

        /// <summary>
        /// A KW line is kw_start + id + kw_middl + value + kw_endin: id 12458 with value "X" gives
        /// &lt;KW id="12458"&gt;X&lt;/KW&gt; and a newline. Builders add attributes by inserting
        /// text such as "\" insert=\"true" between the id and kw_middl.
        /// </summary>
        public string kw_start = "<KW id=\"";
        public string kw_middl = "\">";
        public string kw_endin = "</KW>\n";
        #endregion

        #region Generals

        /// <summary>
        /// to generate the top intro, common for all file type
        /// </summary>
        /// <param name="clientid"></param>
        /// <param name="file"></param>
        /// <param name="type"></param>
        /// <param name="taxyear"></param>
        /// <param name="module"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public string Top(string clientid, string file, string type, string taxyear, string module, Client client)
        {

            // The header leaves CLIENT and KEYWORDS open, so it is only complete once KW lines and
            // then Bottom follow it.
            var s = string.Empty;
            s += "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n";
            s += "<ELRINOR_IMPORT_REQUEST>\n";
            s += "<VERSION> 0.01 </VERSION>\n";
            s += "<AUTHENTICATION>FUTURE</AUTHENTICATION>\n";

            s += "<PRODUCT>ELRINOR" + module + "</PRODUCT>\n";
            s += "<YEAR>" + taxyear + "</YEAR>\n";
            s += "<CLIENT id=\"" + clientid + "\" file = \"" + file + "\" type=\"" + type + "\">\n";
            s += "<KEYWORDS type=\"kwattrib\">\n";

            // The summary is English for Const.ENG and French for any other value of
            // Global.PROG_LANGUE.
            if (Global.PROG_LANGUE == Const.ENG)
                SetInfoEng(clientid, taxyear, module, client);
            else
                SetInfoFra(clientid, taxyear, module, client);
            return s;
        }

        /// <summary>
        /// To generate the bottom part of the file
        /// </summary>
        /// <returns></returns>
        public string Bottom()
        {
            // Closes KEYWORDS, CLIENT and the root in the opposite order to Top; the last line has
            // no newline.
            var s = string.Empty;
            s += "</KEYWORDS>\n";
            s += "</CLIENT>\n";
            s += "</ELRINOR_IMPORT_REQUEST>"; 
            return s;
        }

        #endregion

        #region Info

        /// <summary>
        /// Info in the listbox if in French
        /// </summary>
        /// <param name="clientid"></param>
        /// <param name="taxyear"></param>
        /// <param name="module"></param>
        /// <param name="client"></param>
        public void SetInfoFra (string clientid, string taxyear, string module, Client client)
        {
            // Starting from empty drops earlier summaries; one line per element follows in list
            // order, the same as in SetInfoEng.
            info = string.Empty;
            info = info + "Produit : " + module + " - " + taxyear + "\n\n";
            info = info + "No de client : " + clientid + "\n";
            info = info + "Employeur / autre : " + client.employername + "\n";

            foreach (Element e in client.list_info)
            {
                info = info + GetDescription(e.description, Const.FRA) + " : " + e.value + "\n";
            }
        }

        /// <summary>
        /// Info in the listbox if in English
        /// </summary>
        /// <param name="clientid"></param>
        /// <param name="taxyear"></param>
        /// <param name="module"></param>
        /// <param name="client"></param>
        public void SetInfoEng(string clientid, string taxyear, string module, Client client)
        {
            info = string.Empty;

            info = info + "Product : " + module + " - " + taxyear + "\n\n";
            info = info + "Client id : " + clientid + "\n";
            info = info + "Employer / other : " + client.employername + "\n";

            foreach (Element e in client.list_info)
            {
                info = info + GetDescription(e.description, Const.ENG) + " : " + e.value + "\n";
            }
        }

        /// <summary>
        /// To extract the description with the option, as described in the xml keyword
        /// </summary>
        /// <param name="desc"></param>
        /// <param name="langue"></param>
        /// <returns></returns>
        private string GetDescription(string desc, int langue)
        {
            var strtexte = string.Empty;
            var strdef = string.Empty;
            var strfre = string.Empty;
            var strtemp = string.Empty;

            // Splits desc into a label before the first dash and an option part after it, which
            // may hold English and French text around a slash. Example: "Box 14 - Regular /
            // Régulier" gives strtexte "Box 14", strdef "Regular" and strfre "Régulier".
            if (desc.Contains("-"))
            {
                var ndx = desc.IndexOf('-');
                strtexte = desc.Substring(0, ndx).Replace("-", "").Trim();
                try
                {
                    strtemp = desc.Substring(ndx + 1).Trim();
                }
                catch (Exception ) 
                { 
                    strtemp = string.Empty; 
                }
                
                if (strtemp.Contains("/"))
                {
                    strdef = strtemp.Split('/').First().Trim();
                    strfre = strtemp.Split('/').Last().Trim();
                }
                else
                {
                    strdef = strtemp;
                    strfre = strtemp;
                }
            }
            else if (desc .Contains("/"))
            {
                strdef = desc.Split('/').First().Trim();
                strfre = desc.Split('/').Last().Trim();
            }
            else
            {
                strtexte = desc.Trim();
            }


            // **********************
            var crt_id = string.Empty;

            // Request description - Add option
            crt_id = string.Empty;

            if (strtexte != string.Empty)
            {
                // The swap follows Global.PROG_LANGUE, not the langue argument, and only when the
                // label starts with "Box".
                if (Global.PROG_LANGUE == Const.FRA && strtexte.StartsWith("Box"))
                {
                    strtexte = strtexte.Replace("Box", "Case");
                }
                crt_id += strtexte;

                // The separator is added only when some option text exists, so a plain label is
                // returned alone.
                if (strdef.Trim() != string.Empty || strfre.Trim() != string.Empty)
                {
                    crt_id += " - ";
                }
            }

            // Tracing the example in English gives "Box 14 - option Regular". With no label the
            // option text is returned without "option ", so "Yes/Oui" gives "Yes".
            if (langue == Const.ENG)
            {
                if (strdef.Trim() != string.Empty && strtexte != string.Empty)
                    crt_id = crt_id + "option " + strdef;
                else
                    crt_id += strdef;
            }
            else
            {
                if (strfre.Trim() != string.Empty && strtexte != string.Empty)
                    crt_id = crt_id + "option " + strfre;
                else
                    crt_id += strdef;
            }
            return crt_id;
        }

        #endregion
    }
}

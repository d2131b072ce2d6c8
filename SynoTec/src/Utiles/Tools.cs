/*
 * Static helpers that read slip files as plain text rather than parsed XML: they locate tags with
 * IndexOf and cut out fixed-length or delimited substrings for the tax year, type code, slip kind
 * and employer name. SetFileInfo combines these steps into one summary line, while GetSplipYear,
 * GetSlipProd and the text-based Get variants expose them one at a time. GetInfoBetweenTags and
 * its int and char wrappers pull single values out of a settings text, decoding a fixed set of
 * accented-letter references along the way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SynoTec.Kw;

namespace SynoTec.Utiles
{
    public static class Tools
    {
        /// <summary>
        /// Maps "1" to "4" to fixed relation codes; any other index, null included, gives empty.
        /// </summary>
        public static string GetRelation(string index)
        {
            var strRelation = string.Empty;
            switch (index)
            {
                case "1":
                    strRelation = "HH" ;
                    break;
                case "2":
                    strRelation = "SPS" ;
                    break;
                case "3":
                    strRelation = "DEP_HH" ;
                    break;
                case "4":
                    strRelation = "DEP_SPS" ;
                    break;

            }
            return strRelation;
        }

        public static string GetXmlInfo (string line, string firstCloseTag, string lastOpenTag)
        {
            // The +1 skips a single character, so firstCloseTag is expected to be one character
            // long: for "<a>xyz</a>" with ">" and "<", firstNdx is 3, lastNdx is 6 and the result
            // is "xyz". A missing lastOpenTag gives a negative length and Substring throws.
            var firstNdx = line.IndexOf(firstCloseTag) + 1;
            var lastNdx = line.LastIndexOf(lastOpenTag);
            return line.Substring(firstNdx, lastNdx - firstNdx);
        }


        /// <summary>
        /// Get the list in string to put in the datagrid, and the year of xml to remove keywords based on the year
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string SetFileInfo(string path)
        {
            // Returns empty when the file does not exist or holds none of the six slip markers.
            var filetext = string.Empty;
            var taxyear  = string.Empty;
            var taxtype = string.Empty;
            if (File.Exists(path))
            {
                // The whole file is read with the platform default encoding and searched as text,
                // so a marker found anywhere in it counts.
                filetext = File.ReadAllText(path, Encoding.Default);
                
                // The year is the four characters right after a 7-character tag: if "<Annee>"
                // starts at index 40 the year is read from index 47 to 50. "<Annee>" wins over
                // "<tx_yr>", and a file ending within four characters of the tag makes Substring
                // throw.
                if (filetext.Contains("<Annee>"))
                {
                    int start = filetext.IndexOf("<Annee>");
                    if (start > -1)
                        taxyear = filetext.Substring((start + 7), 4);
                }
                else if (filetext.Contains("<tx_yr>"))
                {
                    int start = filetext.IndexOf("<tx_yr>");
                    if (start > -1)
                        taxyear = filetext.Substring((start + 7), 4);

                }

                // "<R>" gives "O", then "<A>" gives "A", and only when neither appears is the one
                // character after the 9-character "<rpt_tcd>" used.
                if (filetext.Contains("<R>"))
                {
                    taxtype = "O";
                }
                else if (filetext.Contains("<A>"))
                {
                    taxtype = "A";
                }
                else if (filetext.Contains("<rpt_tcd>"))
                {
                    int start = filetext.IndexOf("<rpt_tcd>");
                    if (start > -1)
                        taxtype = filetext.Substring(start + 9, 1);
                }

                // Markers are tested in the order T3, T4, T5, Groupe01, Groupe03, Groupe16 and the
                // first match wins. The name tag is "<l1_nm>" for federal slips, "<Nom1>" for RL-1
                // and RL-16 and "<Nom>" for RL-3; the result reads like "T4 - year - O - name".
                if (filetext.Contains("<T3>"))
                {
                    return "T3 - " + taxyear + " - " + taxtype + " - " + GetSlipEmployerName(filetext, "<l1_nm>");
                }
                if (filetext.Contains("<T4>"))
                {
                    return "T4 - " + taxyear + " - " + taxtype + " - " + GetSlipEmployerName(filetext, "<l1_nm>");
                }
                if (filetext.Contains("<T5>"))
                {
                    return "T5 - " + taxyear + " - " + taxtype + " - " + GetSlipEmployerName(filetext, "<l1_nm>");
                }
                if (filetext.Contains("<Groupe01>"))
                {
                    return "RL-1 - " + taxyear + " - " + taxtype + " - " + GetSlipEmployerName(filetext, "<Nom1>");

                }
                if (filetext.Contains("<Groupe03>"))
                {
                    return "RL-3 - " + taxyear + " - " + taxtype + " - " + GetSlipEmployerName(filetext, "<Nom>");
                }
                if (filetext.Contains("<Groupe16>"))
                {
                    return "RL-16 - " + taxyear + " - " + taxtype + " - " + GetSlipEmployerName(filetext, "<Nom1>");
                }
            }
            return string.Empty;
        }


        /// <summary>
        /// find the desired tag in the text of the string for the employer name
        /// </summary>
        /// <param name="text">the full text</param>
        /// <param name="tag">the string to search for</param>
        /// <returns></returns>
        public static string GetSlipEmployerName(string text, string tag)
        {
            var name = string.Empty;
            // Returns the text between the end of the first tag and the next '<', so
            // "<Nom1>Name</Nom1>" gives "Name"; a missing tag or no later '<' gives empty.
            int start = text.IndexOf(tag);
            int length = tag.Length;
            if (start > -1)
            {
                start += length;
                int end = text.IndexOf("<", start);
                if (end > -1)
                {
                    name = text.Substring(start, (end - start));

                }
            }
            return name;
        }

        //************* Strings informations

        /// <summary>
        /// return the tax year read in the slip file
        /// </summary>
        /// <param name="path">the path of the file</param>
        /// <returns></returns>
        public static string GetSplipYear(string path)
        {
            // Same year rule as SetFileInfo, returned as soon as it is found; a missing file or
            // neither tag gives empty.
            if (File.Exists(path))
            {
                var filetext = File.ReadAllText(path, Encoding.Default);

                if (filetext.Contains("<Annee>"))
                {
                    int start = filetext.IndexOf("<Annee>");
                    if (start > -1)
                        return filetext.Substring((start + 7), 4);
                }
                else if (filetext.Contains("<tx_yr>"))
                {
                    int start = filetext.IndexOf("<tx_yr>");
                    if (start > -1)
                        return filetext.Substring((start + 7), 4);

                }
            }
            return string.Empty;
        }

        public static string GetSlipProd(string path)
        {
            if (File.Exists(path))
            {
                var filetext = File.ReadAllText(path, Encoding.Default);

                // Same marker order as SetFileInfo, so a file holding both "<T4>" and "<Groupe01>"
                // reports "T4".
                if (filetext.Contains("<T3>"))
                {
                    return "T3";
                }
                if (filetext.Contains("<T4>"))
                {
                    return "T4";
                }
                if (filetext.Contains("<T5>"))
                {
                    return "T5";
                }
                if (filetext.Contains("<Groupe01>"))
                {
                    return "RL-1";
                }
                if (filetext.Contains("<Groupe03>"))
                {
                    return "RL-3";
                }
                if (filetext.Contains("<Groupe16>"))
                {
                    return "RL-16";
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// return the tax year of the slip in string from text
        /// </summary>
        /// <param name="text">the content of the file</param>
        /// <param name="tag">tag to search for</param>
        /// <returns></returns>
        /// 
        public static string GetSlipTaxYear(string text, string tag)
        {
            if (text.Contains(tag))
            {
                int start = text.IndexOf(tag);
                if (start > -1)
                    return text.Substring((start + tag.Length), 4);
            }
            return string.Empty;
        }

        public static string GetSlipType(string text, string tag)
        {
            // "<R>" and "<A>" are checked first and take precedence over tag; otherwise the one
            // character after tag is returned.
            if (text.Contains("<R>"))
            {
                return "O";
            }

            if (text.Contains("<A>"))
            {
                return "A";
            }

            if (text.Contains(tag))

            {
                int start = text.IndexOf(tag);
                if (start > -1)
                    return text.Substring((start + tag.Length), 1);
            }

            return string.Empty;
        }

        /// <summary>
        /// Determines the type of federal slip from XML content
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string GetFedSlipName(string text)
        {
            // The federal check here and GetQueSlipName split SetFileInfo's marker list in two,
            // each half keeping the same order.
            if (text.Contains("<T3>"))
            {
                return "T3";
            }
            if (text.Contains("<T4>"))
            {
                return "T4";
            }
            if (text.Contains("<T5>"))
            {
                return "T5";
            }
            return string.Empty;
        }

        //*********** New 2.1.5 ***********

        public static string GetQueSlipName(string text)
        {
            if (text.Contains("<Groupe01>"))
            {
                return "RL-1";
            }
            if (text.Contains("<Groupe03>"))
            {
                return "RL-3";
            }
            if (text.Contains("<Groupe16>"))
            {
                return "RL-16";
            }
            return string.Empty;
        }
        //*********************************




        /// <summary>
        /// Check the year in the file name ( without the letter)
        /// </summary>
        /// <param name="fileend">the end of the file name</param>
        /// <param name="taxyear">the tax year</param>
        /// <returns></returns>
        /// 
        public static bool IsGoodYear(string fileend, string taxyear)
        {
            // A leading "P" is dropped and the rest must end taxyear, so "P19" and "19" both match
            // a year ending in "19"; an empty fileend gives false.
            if (fileend != string.Empty)
            {
                fileend = fileend.StartsWith("P") ? fileend.Substring(1) : fileend;
                if (taxyear.EndsWith(fileend))
                    return true;
            }
            return false;
        }

        public static List<Client> FindSameClient(Client c, List<Client> list)
        {
            // String == compares ordinally and case-sensitively, so all three of first name, last
            // name and sin must match exactly; c itself is in the result when it is in the list.
            return list.FindAll(x => x.firsname == c.firsname && x.lastname == c.lastname && x.sin == c.sin);
        }

        public static string ReplaceUnicodeChar(string info)
        {
            // Only decimal references for a fixed set of accented letters are replaced; text
            // without "&#" is returned unchanged, and other references stay as they are.
            if (info.Contains("&#"))
            {
                info = info.Replace("&#192;", "À");
                info = info.Replace("&#194;", "Â");
                info = info.Replace("&#199;", "Ç");
                info = info.Replace("&#200;", "È");
                info = info.Replace("&#201;", "É");
                info = info.Replace("&#202;", "Ê");
                info = info.Replace("&#203;", "Ë");
                info = info.Replace("&#206;", "Î");
                info = info.Replace("&#207;", "Ï");
                info = info.Replace("&#212;", "Ô");
                info = info.Replace("&#214;", "Ö");
                info = info.Replace("&#217;", "Ù");
                info = info.Replace("&#219;", "Û");
                info = info.Replace("&#220;", "Ü");
                info = info.Replace("&#224;", "à");
                info = info.Replace("&#225;", "á");
                info = info.Replace("&#226;", "â");
                info = info.Replace("&#232;", "è");
                info = info.Replace("&#232;", "è");
                info = info.Replace("&#233;", "é");
                info = info.Replace("&#234;", "ê");
                info = info.Replace("&#235;", "ë");
                info = info.Replace("&#238;", "î");
                info = info.Replace("&#244;", "ô");
                info = info.Replace("&#231;", "ç");
                info = info.Replace("&#239;", "ï");
                info = info.Replace("&#246;", "ö");
                info = info.Replace("&#249;", "ù");
                info = info.Replace("&#251;", "û");
                info = info.Replace("&#252;", "ü");
            }
            return info;
        }

        public static string GetInfoBetweenTags(string xml, string opentag, string clostag)
        {
            var str = string.Empty;
            try
            {
                // Takes the text from the end of the first opentag to the first clostag; a missing
                // clostag gives a negative length, Substring throws and the catch returns empty.
                int start = xml.IndexOf(opentag) + opentag.Length;
                int end = xml.IndexOf(clostag);
                str = ReplaceUnicodeChar(xml.Substring(start, (end - start)));
            }
            catch (Exception)
            {
            }
            return str;
        }

        public static int GetIntFromBetweenTags(string text, string opentag, string closetag)
        {
            // Empty or non-numeric text gives 0, since TryParse leaves val at 0 on failure.
            int.TryParse(GetInfoBetweenTags(text, opentag, closetag), out var val);
            return val;
        }

        public static char GetCharFromBetweenTags(string text, string opentag, string closetag)
        {
            char val;
            var valnum = GetInfoBetweenTags(text, opentag, closetag);
            
            try
            {
                // The text is a character code from 0 to 255, so "70" becomes 'F'; text that is
                // not such a number leaves ivalue at 0 and gives the null character.
                byte.TryParse(valnum, out byte ivalue);
                val = Convert.ToChar(ivalue);

            }
            catch (Exception)
            {
                val = 'E';
            }
            return val;
        }

    }
}

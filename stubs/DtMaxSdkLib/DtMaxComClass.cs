// Stand-in for the host tax program's SDK session (the coclass behind DtMaxCom). It works on a
// data folder: <data>\T<module>\<year>\ holds one XML file per family, root <FAMILY>, each
// <CLIENT id=".."> with LASTNAME, FIRSTNAME, SIN, BIRTHDATE (dd-mm-yyyy), RELATION, STATUS and the
// KEYWORDS imported into it. Files that are not family files (e.g. *dtsum*) are passed over.
// Errors are thrown as COMException, as the COM server reports them.
namespace DtMaxSdkLib
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;

    public class DtMaxComClass : DtMaxCom
    {
        private string datafolder;      // -- opened by Initialize
        private string productfolder;   // -- <data>\T<module>\<year>, set by SecureLogin
        private int module;
        private int taxyear;

        public void DtSdk_Initialize(string datapath, string sdkpassword)
        {
            this.datafolder = null;
            this.productfolder = null;
            if (string.IsNullOrEmpty(datapath) || !Directory.Exists(Local(datapath)))
                throw new COMException("The database folder '" + datapath + "' does not exist.");
            if (string.IsNullOrEmpty(sdkpassword))
                throw new COMException("The SDK password is missing.");
            this.datafolder = Local(datapath);
        }

        public void DtSdk_SecureLogin(string user, string password, int module, int taxyear, sbyte language)
        {
            this.productfolder = null;
            if (this.datafolder == null)
                throw new COMException("No database is open: Initialize did not succeed.");
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
                throw new COMException("User name and password are required.");
            if (module < 1 || module > 4)
                throw new COMException("Unknown product " + module + ".");
            if (language != 'E' && language != 'F')
                throw new COMException("Unknown language '" + (char)language + "'.");
            string folder = Path.Combine(this.datafolder, "T" + module, taxyear.ToString());
            if (!Directory.Exists(folder))
                throw new COMException("The database holds no T" + module + " files for " + taxyear + ".");
            this.module = module;
            this.taxyear = taxyear;
            this.productfolder = folder;
        }

        public void DtSdk_Exit()
        {
            this.productfolder = null;
            this.datafolder = null;
        }

        public void DtSdk_SINLookup(string sin, string reserved, ref string clientids)
        {
            string digits = Digits(sin);
            clientids = string.Join(",", this.Families()
                .SelectMany(f => f.Value.Root.Elements("CLIENT"))
                .Where(c => digits != string.Empty && Digits((string)c.Element("SIN")) == digits)
                .Select(c => (string)c.Attribute("id")));
        }

        public void DtSdk_GetFamilyFilenameForClientID(string clientid, ref string filename)
        {
            filename = this.Families().FirstOrDefault(f => FindClient(f.Value, clientid) != null).Key ?? string.Empty;
        }

        public void DtSdk_GetFamilyInformation(string filename, ref string information)
        {
            this.Session();
            XDocument family = Load(filename) ?? throw new COMException("'" + filename + "' is not a family file.");
            var sb = new StringBuilder("<FAMILY>\n");
            foreach (XElement c in family.Root.Elements("CLIENT"))
            {
                sb.Append("<CLIENT id=\"" + (string)c.Attribute("id") + "\" file=\"" + Path.GetFileName(Local(filename)) + "\" type=\"T" + this.module + "\">\n");
                foreach (string tag in new[] { "LASTNAME", "FIRSTNAME", "SIN", "BIRTHDATE", "RELATION", "STATUS" })
                    sb.Append("<" + tag + ">" + Escape((string)c.Element(tag) ?? string.Empty) + "</" + tag + ">\n");
                sb.Append("</CLIENT>\n");
            }
            information = sb.Append("</FAMILY>").ToString();
        }

        /// <summary>
        /// Reads the programs' request (read leniently, with regular expressions) and adds its
        /// keywords to the client in the family file.
        /// Whatever cannot be taken is listed in the IMPORT_RESPONSE.
        /// </summary>
        public void DtSdk_XMLImportClientBuffer(string filename, string clientid, string request, ref string response)
        {
            this.Session();
            var problems = new List<string>();
            XDocument family = Load(filename);
            XElement client = family != null ? FindClient(family, clientid) : null;
            if (family == null)
                problems.Add("The family file '" + filename + "' does not exist.");
            else if (client == null)
                problems.Add("The client '" + clientid + "' is not in the family file '" + Path.GetFileName(Local(filename)) + "'.");

            request = request ?? string.Empty;
            Match root = Regex.Match(request, @"<(\w+_IMPORT_REQUEST)>");
            Match year = Regex.Match(request, @"<YEAR>\s*(\d+)\s*</YEAR>");
            Match keywords = Regex.Match(request, @"<KEYWORDS[^>]*>(.*?)</KEYWORDS>", RegexOptions.Singleline);
            bool readable = root.Success && request.Contains("</" + root.Groups[1].Value + ">") && keywords.Success;
            bool sameyear = year.Success && year.Groups[1].Value == this.taxyear.ToString();
            if (!readable)
                problems.Add("Malformed request: an import request with its KEYWORDS is expected.");
            else if (!sameyear)
                problems.Add("The request is not for the tax year " + this.taxyear + ".");

            var taken = new List<XElement>();
            if (keywords.Success)
            {
                var kw = new Regex(@"<KW\s+id=""([^""]*)""([^>]*)>(.*?)</KW>", RegexOptions.Singleline);
                foreach (Match m in kw.Matches(keywords.Groups[1].Value))
                {
                    string id = m.Groups[1].Value.Trim();
                    // -- A keyword, its option (..E<option>) and its alternate (..J<n>): 12512..E113..J1
                    if (!Regex.IsMatch(id, @"^\d+(\.\.E\w+)?(\.\.J\d+)?$"))
                    {
                        problems.Add("Keyword '" + id + "' not taken: unknown keyword id.");
                        continue;
                    }
                    var e = new XElement("KW", new XAttribute("id", id), WebUtility.HtmlDecode(m.Groups[3].Value.Trim()));
                    if (m.Groups[2].Value.Contains("insert=\"true\""))
                        e.Add(new XAttribute("insert", "true"));
                    taken.Add(e);
                }
                string rest = kw.Replace(keywords.Groups[1].Value, string.Empty).Trim();
                if (rest != string.Empty)
                    problems.Add("Not taken (not a keyword): " + rest);
            }

            if (client != null && readable && sameyear)
            {
                XElement store = client.Element("KEYWORDS");
                if (store == null)
                    client.Add(store = new XElement("KEYWORDS"));
                store.Add(taken);
                family.Save(Local(filename));
            }
            response = "<IMPORT_RESPONSE>" + string.Join("\n", problems) + "</IMPORT_RESPONSE>";
        }

        #region files
        private void Session()
        {
            if (this.productfolder == null)
                throw new COMException("Not logged in.");
        }

        /// <summary>
        /// The family files of the product and year logged in, by path.
        /// </summary>
        private List<KeyValuePair<string, XDocument>> Families()
        {
            this.Session();
            return Directory.GetFiles(this.productfolder).OrderBy(f => f)
                .Select(f => new KeyValuePair<string, XDocument>(f, Load(f))).Where(f => f.Value != null).ToList();
        }

        /// <summary>
        /// The family file at path, or null when there is none or it is not a family file.
        /// </summary>
        private static XDocument Load(string path)
        {
            try
            {
                XDocument doc = XDocument.Load(Local(path));
                return doc.Root != null && doc.Root.Name == "FAMILY" ? doc : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static XElement FindClient(XDocument family, string clientid)
        {
            return family.Root.Elements("CLIENT").FirstOrDefault(c => (string)c.Attribute("id") == (clientid ?? string.Empty).Trim());
        }

        /// <summary>
        /// The programs write Windows paths (backslashes); under Mono they name the same file.
        /// </summary>
        private static string Local(string path)
        {
            return Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;
        }

        private static string Digits(string text)
        {
            return Regex.Replace(text ?? string.Empty, @"\D", string.Empty);
        }

        /// <summary>
        /// Markup is escaped and letters past ASCII are sent as numeric references (&#233;), which
        /// the programs turn back into letters.
        /// </summary>
        private static string Escape(string text)
        {
            var sb = new StringBuilder();
            foreach (char ch in text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"))
                sb.Append(ch > 127 ? "&#" + (int)ch + ";" : ch.ToString());
            return sb.ToString();
        }
        #endregion
    }
}

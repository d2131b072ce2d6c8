/*
 * Reads a federal slip file and a provincial slip file, cuts each into one text section per slip,
 * and turns each section into a Client whose list_info holds the lines matched against a keyword
 * catalogue from MainForm.Allslips. The federal file is processed first because the catalogue
 * entry it finds fixes groupe. groupe then limits the provincial catalogue search, turns on the
 * T4-only box O handling and sets the option given to every client. Once both lists exist and
 * their first clients share an employer name, Fusion merges the provincial elements into the
 * federal clients according to groupe. All of this runs in the constructor, and callers read the
 * results through the public lists and year fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SynoTec.Forms;
using SynoTec.Warnings;
using SynoTec.Utiles;
using SynoTec.Kw;
using System.Text;

namespace SynoTec.Importation
{
    /// <summary>
    /// Builds the federal and provincial client lists from the two files and merges them into
    /// lFusionnee.
    /// </summary>
    public class Creations
    {
        /// <summary>
        /// Supplies the slip catalogue (Allslips) and is passed to the warning and error helpers.
        /// </summary>
        private readonly MainForm f1;
        /// <summary>
        /// Created with the same form and used only at the end of the constructor for the
        /// group-specific merge.
        /// </summary>
        private readonly Fusion fusion;

        /// <summary>
        /// Slip family of the first catalogue entry matched, for example T3, T4 or T5; empty until
        /// SetKwList finds an entry, and fixed from then on.
        /// </summary>
        private string groupe = string.Empty;
        /// <summary>
        /// After Fed_Preparation this holds only the slip portion of the federal file, with each
        /// slip opening tag replaced by '|'.
        /// </summary>
        private string fed_doc = string.Empty;
        private string fed_name = string.Empty;
        /// <summary>
        /// Public so callers can read the year found in the file; it is the raw text, and SetKwList
        /// converts it.
        /// </summary>
        public string fed_year = string.Empty;
        private string fed_sum = string.Empty;
        private string fed_type = string.Empty;
        private string fed_employer = string.Empty;
        private string que_doc = string.Empty;
        private string que_name = string.Empty;
        public string que_year = string.Empty;
        private string que_type = string.Empty;
        private string que_sum = string.Empty;
        private string que_employer = string.Empty;

        /// <summary>
        /// Filled in section order, one client per '|' section; lFusionnee later refers to this
        /// same list object, so the merge changes these clients too.
        /// </summary>
        public List<Client> lFedClient = new List<Client>();
        public List<Client> lQueClient = new List<Client>();
        /// <summary>
        /// Assigned lFedClient itself, not a copy; when no federal file is given that list is
        /// empty, so no provincial client reaches it.
        /// </summary>
        public List<Client> lFusionnee = new List<Client>();
        /// <summary>
        /// Replaced in the constructor by the list SetKwList returns; GetAllSlipInfo reads these
        /// fields while parsing.
        /// </summary>
        private readonly List<Keyword> lFedKw = new List<Keyword>();
        private readonly List<Keyword> lQueKw = new List<Keyword>();

        public Creations(MainForm form1, string fedPath, string quePath)
        {
            f1 = form1;
            fusion = new Fusion(f1);

            // Clears the parsed fields and lists before either file is read.
            Reset();

            //Fed Rls
            if (fedPath != string.Empty)
            {
                // Leaves fed_doc, fed_name and fed_year empty when the file is missing, and those
                // empty values flow into the calls below.
                Fed_Preparation(fedPath);
                // The federal catalogue is loaded first and sets groupe, which then narrows the
                // provincial catalogue lookup.
                lFedKw = SetKwList(f1, fed_name, fed_year);
                // Must follow SetKwList, because GetAllSlipInfo reads lFedKw and groupe while
                // parsing each section; with an empty catalogue every line would be dropped.
                CreerListeDesClients(fed_doc, fed_sum, lFedClient, true);

            }

            //Que RLs
            if (quePath != string.Empty)
            {
                Que_Preparation(quePath);

                // When no federal file was given, groupe is still empty here, so this provincial
                // lookup matches by fullname and sets groupe itself.
                lQueKw = SetKwList(f1, que_name, que_year);

                // Each provincial client gets que_employer, and an option computed from the
                // provincial text.
                CreerListeDesClients(que_doc, que_sum, lQueClient, false);

                // Needs groupe already set, so it runs after SetKwList.
                Fcts.Footnotes_Option_133(groupe, lQueClient);
            }

            //Fusion des listes
            lFusionnee = lFedClient;
            // Without provincial clients nothing is merged, and the federal list stays as parsed.
            if (lQueClient.Count > 0)
            {
                // Only the first client of each list is compared; on a mismatch the lists stay
                // separate and an error is reported with the group.
                if (Fcts.IsSameEmployer(lQueClient, lFedClient))
                {
                    // groupe chooses the merge routine; any other value, including empty, leaves
                    // the federal clients unmerged.
                    switch (groupe)
                    {
                        case "T3":
                            fusion.T3_RL16(lFusionnee, lQueClient);
                            break;
                        case "T4":
                            fusion.T4_RL1(lFusionnee, lQueClient);
                            break;
                        case "T5":
                            fusion.T5_RL3(lFusionnee, lQueClient);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    Erreur.NotSameEmployerName(f1, groupe);
                }
            }

            // Builds a text dump of all three lists; the result is not used further.
            string section = Testing_GetClientsInfo(lFedClient);
            section += Testing_GetClientsInfo(lQueClient);
            section += Testing_GetClientsInfo(lFusionnee);
        }

        /// <summary>
        /// Writes each client's names and SIN, then one 'id : kwname : option : enu : value' line
        /// per element; an empty list gives an empty string.
        /// </summary>
        private string Testing_GetClientsInfo(List<Client> liste)
        {
            string info = string.Empty;
            for (int i = 0; i < liste.Count; i++)
            {
                Client c = liste[i];
                info += "\nClient " + (i + 1) + " : " + c.firsname + " " + c.lastname + " " + c.sin + "\n\n";
               
                for (int j = 0; j < c.list_info.Count; j++)
                {
                    info += c.list_info[j].id + " : " + c.list_info[j].kwname + " : " + c.list_info[j].option + " : " + c.list_info[j].enu + " : " + c.list_info[j].value + "\n";
                }
            }

            return info;
        }

        /// <summary>
        /// Clears every parsed field except the two employer names, and empties all five lists and
        /// groupe.
        /// </summary>
        private void Reset()
        {
            fed_name = string.Empty;
            fed_year = string.Empty;
            fed_type = string.Empty;
            que_name = string.Empty;
            que_year = string.Empty;
            que_type = string.Empty;
            fed_doc = string.Empty;
            fed_sum = string.Empty;
            que_doc = string.Empty;
            que_sum = string.Empty;
            lFedClient.Clear();
            lQueClient.Clear();
            lFedKw.Clear();
            lQueKw.Clear();
            lFusionnee.Clear();
            groupe = string.Empty;
        }

        /// <summary>
        /// Nothing changes when the file does not exist.
        /// </summary>
        private void Fed_Preparation(string path)
        {
            if (File.Exists(path))
            {
                fed_doc = File.ReadAllText(path, Encoding.Default);
                // Keeps the full text so the summary can still be cut from it after fed_doc is
                // reduced to the slips.
                fed_sum = fed_doc;
                
                fed_name = Tools.GetFedSlipName(fed_doc);
                fed_year = Tools.GetSlipTaxYear(fed_doc, "<tx_yr>");
                fed_type = Tools.GetSlipType(fed_doc, "<rpt_tcd>");

                // Without a slip name the text is not trimmed, and it is later split as it stands.
                if (fed_name != string.Empty)
                {
                    // Example with slip name T4: '<T4Slip>A</T4Slip><T4Slip>B</T4Slip>' is cut at
                    // the last closing tag to '<T4Slip>A</T4Slip><T4Slip>B', then after the first
                    // opening tag to 'A</T4Slip><T4Slip>B'. The remaining opening tag becomes '|',
                    // giving 'A</T4Slip>|B', one section per slip. The leftover closing tag has a
                    // single '<' and is skipped by GetAllSlipInfo.
                    string open = "<" + fed_name + "Slip>";
                    string close = "</" + fed_name + "Slip>";
                    string sumOpen = "<" + fed_name + "Summary>";

                    //Slips
                    fed_doc = fed_doc.Remove(fed_doc.LastIndexOf(close));
                    fed_doc = fed_doc.Substring(fed_doc.IndexOf(open) + open.Length);
                    // Removing carriage returns means the later splits on '\n' yield lines without
                    // a trailing '\r'.
                    fed_doc = fed_doc.Replace("\r", "").Replace("\t", "");
                    fed_doc = fed_doc.Replace(open, "|");

                    //Summary
                    fed_sum = fed_sum.Substring(fed_sum.IndexOf(sumOpen) + sumOpen.Length);
                    fed_sum = fed_sum.Replace("\r", "").Replace("\t", "");
                    // This employer name, taken from the summary's <l1_nm> tag, is what
                    // IsSameEmployer compares.
                    fed_employer = Tools.GetSlipEmployerName(fed_sum, "<l1_nm>");
                }
            }
        }

        /// <summary>
        /// Cuts the text like Fed_Preparation but with fixed record tags, and also strips
        /// &lt;SecondTitulaire&gt; blocks. With neither &lt;R&gt; nor &lt;A&gt;, que_doc stays the
        /// whole file and becomes a single section.
        /// </summary>
        private void Que_Preparation(string path)
        {
            if (File.Exists(path))
            {
                que_doc = File.ReadAllText(path, Encoding.Default);

                // Full text kept for the summary cut below, as on the federal side.
                que_sum = que_doc;

                que_name = Tools.GetQueSlipName(que_doc);
                que_year = Tools.GetSlipTaxYear(que_doc, "<Annee>");
                // The provincial type is looked up with an empty tag.
                que_type = Tools.GetSlipType(que_doc, "");

                // Record blocks are tagged either <R> or <A>; the same trimming and '|' splitting
                // as the federal file is applied to whichever appears.
                if (que_doc.Contains("<R>"))
                {
                    // 3 skips the '<R>' tag itself; the result is one '|'-separated section per
                    // record, as in the federal example.
                    que_doc = que_doc.Remove(que_doc.LastIndexOf("</R>"));
                    que_doc = que_doc.Substring(que_doc.IndexOf("<R>") + 3);
                    que_doc = que_doc.Replace("\r", "").Replace("\t", "");
                    que_doc = que_doc.Replace("<R>", "|");
                    // Removing co-holder blocks here keeps their tag lines from reaching
                    // GetAllSlipInfo.
                    que_doc = Fcts.RemoveSecondTitulaire(que_doc);
                }
                else if (que_doc.Contains("<A>"))
                {
                    que_doc = que_doc.Remove(que_doc.LastIndexOf("</A>"));
                    que_doc = que_doc.Substring(que_doc.IndexOf("<A>") + 3);
                    que_doc = que_doc.Replace("\r", "").Replace("\t", "");
                    que_doc = que_doc.Replace("<A>", "|");
                    que_doc = Fcts.RemoveSecondTitulaire(que_doc);
                }

                //Summary
                if (que_sum.Contains("<T>"))
                {
                    // Without a <T> tag, que_sum stays the full text and que_employer keeps its
                    // previous value.
                    que_sum = que_sum.Substring(que_sum.IndexOf("<T>") + "<T>".Length);
                    que_sum = que_sum.Replace("\r", "").Replace("\t", "");

                    // The employer name is read from <Nom1> when present, otherwise from <Nom>.
                    if (que_sum.Contains("<Nom1>"))
                    {
                        que_employer = Tools.GetSlipEmployerName(que_sum, "<Nom1>");
                    }
                    else
                    {
                        que_employer = Tools.GetSlipEmployerName(que_sum, "<Nom>");
                    }
                }
            }
        }

        /// <summary>
        /// Picks the catalogue matching year and slip name; on the first call it also sets groupe
        /// from the entry found. If no entry matches, an empty list is returned and no line will
        /// match.
        /// </summary>
        private List<Keyword> SetKwList(MainForm f1, string slipname, string taxyear)
        {
            // Stays empty when no catalogue entry matches.
            List<Keyword> klist = new List<Keyword>();

            // A non-numeric or empty year throws here.
            int year = Convert.ToInt16(taxyear);

            int index = 0;
            if (groupe == string.Empty)
            {
                // No group is known yet, so the first entry with this year and full slip name
                // wins.
                index = f1.Allslips.FindIndex(x => x.year == year && x.fullname == slipname);
            }
            else
            {
                // Once groupe is known, the provincial name may match either fullname or rlname
                // of the same group.
                index = f1.Allslips.FindIndex(x => x.year == year && x.groupe == groupe && (x.fullname == slipname || x.rlname == slipname));
            }

            if (index > -1)
            {
                if (groupe == string.Empty)
                {
                    // Only the first successful lookup sets groupe, so a provincial file processed
                    // later cannot change it.
                    groupe = f1.Allslips[index].groupe;
                }
                klist = f1.Allslips[index].lkeywords;
            }

            return klist;
        }

        /// <summary>
        /// One Client per '|' section; a missing name or SIN leaves the field unset but the client
        /// is still added, and one warning is shown for the whole file.
        /// </summary>
        private void CreerListeDesClients(string doc, string sum, List<Client> liste, bool isFederal)
        {
            // An empty doc still splits into one empty section, which gives a client with no
            // elements and triggers the missing-data warning.
            List<string> slips = new List<string>(doc.Split('|'));
            List<string> s = new List<string>(sum.Split('\n'));

            bool addError = false;
            foreach (string section in slips)
            {
                // option is computed from the whole doc, not from the section, so every client of
                // one file gets the same option.
                Client c = new Client()
                {
                    groupe = groupe,
                    employername = isFederal ? fed_employer : que_employer,
                    option = Fcts.SetOption(groupe, doc),
                    list_info = GetAllSlipInfo(section, isFederal)
                };

                try
                {
                    // Find returns null when the id is absent, so .value throws and is caught as
                    // missing data.
                    c.lastname = c.list_info.Find(x => x.id == "102").value;
                }
                catch (Exception)
                {
                    addError = true;
                }
                try
                {
                    // 107 is read as the SIN and 103 as the first name; each lookup has its own
                    // try, so one missing id does not stop the others.
                    c.sin = c.list_info.Find(x => x.id == "107").value;
                } 
                catch(Exception)
                {
                    addError = true;
                }
                try
                {
                    c.firsname = c.list_info.Find(x => x.id == "103").value;
                }
                catch (Exception)
                {
                    addError = true;
                }

                liste.Add(c);

            }

            if (addError)
            {
                Avertissement.MissingData(f1);
            }
        }

        /// <summary>
        /// Only single-tag lines are parsed. Any exception stops parsing and keeps the elements
        /// gathered so far.
        /// </summary>
        private List<Element> GetAllSlipInfo(string section, bool isFederal)
        {
            List<Element> lslip = new List<Element>();

            // The loop index is passed by ref to CodeRensCompl, which can advance it past the data
            // line it consumes.
            string[] slipInfo = section.Split('\n');
            bool isQuebec = false;

            try
            {
                for (int index = 0; index < slipInfo.Length; index++)
                {
                    string line = slipInfo[index].Trim();

                    if (line.Contains("<empt_prov_cd>"))
                    {
                        // The province flag persists for the following lines of this section and
                        // picks the CPP/QPP keyword in GetInfoFromLine.
                        isQuebec = line.Contains("QC");
                    }

                    // Counts '<' characters: '<sin>123</sin>' gives 2 and is parsed, while a lone
                    // opening or closing tag gives 1 and a line holding two tag pairs gives 4, and
                    // both are skipped.
                    int nbTags = line.Length - line.Replace("<", "").Length;

                    if (line.Trim() != string.Empty && nbTags == 2)
                    {
                        Element p = new Element();
                        if (isFederal)
                        {
                            p = GetInfoFromLine(line, lFedKw, isQuebec);
                        }
                        else
                        {
                            p = GetInfoFromLine(line, lQueKw, isQuebec);
                        }

                        if (p != null)
                        {
                            // The check ignores case; CodeRensCompl takes the value from the next
                            // line and moves the index past it.
                            if (line.ToLower().Contains("<coderenscompl>"))
                            {
                                Fcts.CodeRensCompl(ref p, ref index, slipInfo);
                            }

                            // For T4 only, a <MontantCaseO> line directly before or after the
                            // current line replaces the element's value.
                            if(groupe == "T4")
                            {
                                Fcts.Box_O(ref p, ref index, slipInfo);
                            }

                            lslip.Add(p);
                        }
                    }
                }
            }
            catch (Exception) { }

            return lslip;
        }

        /// <summary>
        /// Several keywords can share a tag; the one whose value equals the line's value wins,
        /// otherwise CPP/QPP earnings are chosen by province.
        /// </summary>
        private Element GetInfoFromLine(string line, List<Keyword> kwlist, bool isT4Quebec)
        {
            
            // Example: '<sin>123</sin>' gives openCloseIndex 5 and closeCloseIndex 8, so open_tag
            // is '<sin>' and value is '123'.
            int openCloseIndex = line.IndexOf('>') + 1;
            int closeCloseIndex = line.LastIndexOf('<');

            string open_tag = line.Substring(0, openCloseIndex);
            string close_tag = line.Substring(closeCloseIndex);
            string value = line.Substring(openCloseIndex, closeCloseIndex - openCloseIndex);


            Keyword tKw = new Keyword();
            // Keywords are matched on the opening tag, angle brackets included.
            List<Keyword> lresult = kwlist.FindAll(x => x.tag == open_tag);

            if (lresult.Count == 0)
            {
                // A tag that is not in the catalogue yields null, and the caller drops the line.
                return null;
            }
            else if(lresult.Count == 1)
            {
                return SetSlip(lresult[0], value);
            } else
            {
                // For a tag shared by several keywords, the catalogue value tells them apart.
                tKw = lresult.Find(x => x.value == value);

                if(tKw != null)
                {
                    return SetSlip(tKw, value);
                } 
                else
                {
                    // Only the CPP/QPP earnings tag has a fallback; any other shared tag with no
                    // value match returns null.
                    if (open_tag.Contains("cpp_qpp_ern_amt"))
                    {
                        if (!isT4Quebec)
                        {
                            tKw = lresult.Find(x => x.id == "13909");
                        }
                        else
                        {
                            tKw = lresult.Find(x => x.id == "13514");
                        }
                    }
                    if (tKw != null)
                    {
                        return SetSlip(tKw, value);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Copies the keyword's fields and the current groupe onto a new Element that holds the raw
        /// text value.
        /// </summary>
        public Element SetSlip (Keyword kw, string info)
        {
            return new Element()
            {
                id = kw.id,
                kwname = kw.name,
                value = info,
                groupe = groupe,
                enu = kw.enu,
                option = kw.option,
                description = kw.description,
                altj = kw.altj
            };
        }
    }
}

/*
 * Merges each provincial client's elements into the federal client matched to it, changing the
 * federal list in place. T4 uses a per-client merge that applies the Excepts special cases and
 * matches on id, option and enu. T3 and T5 use list merges that match on id and then compare
 * options. Provincial elements missing on the federal side are appended. A differing value becomes
 * an alternate: its id gets a '..J1' suffix, altj is set, and it is placed next to the federal
 * entry. Provincial Element objects are moved into the federal lists and changed there, not
 * copied.
 */
using System;
using System.Collections.Generic;
using SynoTec.Utiles;
using SynoTec.Forms;
using SynoTec.Kw;

namespace SynoTec.Importation
{
    public class Fusion
    {
        private readonly MainForm f1;

        public Fusion(MainForm form1)
        {
            f1 = form1;
        }

        /// <summary>
        /// Only clients matched to exactly one provincial client are merged; others stay federal
        /// only.
        /// </summary>
        public void T4_RL1(List<Client> lAll, List<Client> lQue)
        {
            if(lQue.Count > 0)
            {
                for(int i = 0; i < lAll.Count; i++)
                {
                    Client c = lAll[i];
                    List<Client> lclients = Tools.FindSameClient(c, lQue);

                    if(lclients != null && lclients.Count == 1)
                    {
                        // The returned client is c itself, updated in place, so the list slot
                        // keeps the same object.
                        lAll[i] = T4_Fusionne_RL1(c, lclients[0]);
                    }
                }
            }
        }

        public void T5_RL3(List<Client> lFusionne, List<Client> lQue)
        {
            if (lQue.Count > 0)
            {
                for (int i = 0; i < lFusionne.Count; i++)
                {
                    Client c = lFusionne[i];
                    List<Client> lclients = Tools.FindSameClient(c, lQue);

                    if (lclients != null && lclients.Count == 1)
                    {
                        // Unlike T4, the merge works on list_info directly and returns that same
                        // list, so the Client object is kept.
                        lFusionne[i].list_info = T5_Fusionne_RL3(c.list_info, lclients[0].list_info); ;
                    }
                }
            }
        }

        public void T3_RL16(List<Client> lFusionne, List<Client> lQue)
        {
            if (lQue.Count > 0)
            {
                for (int i = 0; i < lFusionne.Count; i++)
                {
                    Client c = lFusionne[i];
                    List<Client> lclients = Tools.FindSameClient(c, lQue);

                    if (lclients != null && lclients.Count == 1)
                    {
                        // Same pattern as T5_RL3, using the RL-16 list merge.
                        lFusionne[i].list_info = T3_Fusionne_RL16(c.list_info, lclients[0].list_info); ;
                    }
                }
            }
        }

        /// <summary>
        /// Generic merge: provincial-only ids are appended, equal ids with different values become
        /// "..J1" alternates, and a different option is appended as its own entry. Ids found more
        /// than once are skipped.
        /// </summary>
        private List<Element> T4_Fusionne_RL1(List<Element> lFusion, List<Element> lque)
        {
            for (int iq = 0; iq < lque.Count; iq++)
            {
                Element current = lque[iq];
                // The provincial element itself is reused and modified, so the provincial list
                // sees the new id and flag too.
                current.altj = false;

                // Matches on id only; option is then compared for a single match, and enu is never
                // compared.
                List<Element> lFed = lFusion.FindAll(x => x.id == current.id);

                if(lFed.Count == 0)
                {
                    //RL-1 - Keeping
                    lFusion.Add(current);
                }
                else if (lFed.Count == 1)
                {
                    Element efed = lFed[0];
                    
                    // An empty provincial option is treated as matching whatever option the
                    // federal entry has.
                    if (current.option == string.Empty)
                    {
                        if (current.value != efed.value)
                        {
                            //J
                            current.id = current.id + "..J1";
                            current.altj = true;
                            InsertSlip(lFusion, current);
                        }
                    } 
                    else if(current.option == efed.option)
                    {
                        if (current.value != efed.value)
                        {
                            current.id += "..J1";
                            current.altj = true;
                            InsertSlip(lFusion, current);
                        }
                    } 
                    else
                    {
                        // The same id with another option is appended as a separate entry rather
                        // than as an alternate.
                        lFusion.Add(current);
                    }
                    
                }
            }
            return lFusion;
        }

        /// <summary>
        /// Matching here needs id, option and enu to agree, so the same id with a different enu or
        /// option is appended as a new element.
        /// </summary>
        private Client T4_Fusionne_RL1(Client c, Client rl1)
        {
            // Has to run before the loop: the option it rewrites on the federal side is what lets
            // the 113 footnote find its counterpart in the match below.
            Excepts.Exception_Footnotes_33_113(c.list_info, rl1.list_info);

            foreach (Element current in rl1.list_info)
            {
                // Id 15633 skips the generic rules; ExeptionCaseO_OptionRJ compares it with the
                // 15633 and 15634 entries and may insert it as an alternate.
                if(current.id == "15633")
                {
                    Excepts.ExeptionCaseO_OptionRJ(c, current);
                }
                else
                {
                    int index = c.list_info.FindIndex(x => x.id == current.id && x.option == current.option && x.enu == current.enu);

                    // A flagged element without a federal counterpart gets a zero federal
                    // placeholder so it can be stored as an alternate of that entry.
                    if (index == -1 && current.altj)
                    {
                        // Example: a flagged provincial element valued '25.00' with no federal
                        // match gets a '0.00' placeholder appended. Because '25.00' differs, the
                        // element is then added after the placeholder as an alternate. With value
                        // '0.00', only the placeholder is added.
                        Element en = new Element()
                        {
                            id = current.id,
                            value = "0.00",
                            enu = current.enu,
                            option = current.option
                        };
                        c.list_info.Add(en);
                        index = c.list_info.Count - 1;
                    }

                    if (index == -1) //New
                    {
                        // The provincial object itself is added to the federal client.
                        c.list_info.Add(current);
                    }
                    else if (index > -1 && c.list_info[index].value != current.value) //Alt j 
                    {
                        if(current.option != string.Empty)
                        {
                            // The option goes into the alternate id, e.g. 12512 with option 113
                            // becomes "12512..E113..J1".
                            current.id = current.id + "..E" + current.option + "..J1";
                        } else
                        {
                            current.id += "..J1";
                        }

                        current.altj = true;

                        // When the match is last, Add is used, which still puts the alternate
                        // after its original, unlike InsertSlip.
                        if (index < c.list_info.Count - 1)
                        {
                            c.list_info.Insert(index + 1, current);
                        }
                        else
                        {
                            c.list_info.Add(current);
                        }
                    }
                }
            }
            return c;
        }

        /// <summary>
        /// Follows the RL-1 list merge for zero or one federal match, and adds a case for several
        /// federal entries sharing the id.
        /// </summary>
        private List<Element> T5_Fusionne_RL3(List<Element> lFusion, List<Element> lque)
        {
            for (int iq = 0; iq < lque.Count; iq++)
            {
                Element current = lque[iq];
                current.altj = false;

                List<Element> lFed = lFusion.FindAll(x => x.id == current.id);

                if (lFed.Count == 0)
                {
                    //RL-3 - Keeping
                    lFusion.Add(current);
                }
                else if (lFed.Count == 1)
                {
                    Element efed = lFed[0];

                    if (current.option == string.Empty)
                    {
                        if (current.value != efed.value)
                        {
                            //J
                            current.id = current.id + "..J1";
                            current.altj = true;
                            InsertSlip(lFusion, current);
                        }
                    }
                    else if (current.option == efed.option)
                    {
                        if (current.value != efed.value)
                        {
                            current.id += "..J1";
                            current.altj = true;
                            InsertSlip(lFusion, current);
                        }
                    }
                    else
                    {
                        lFusion.Add(current);
                    }

                }
                else if(lFed.Count > 1) //T3 & T5
                {
                    // With several federal entries sharing the id, the one with the same option
                    // decides the alternate; none matching means nothing is added.
                    Element eFind = lFed.Find(x => x.id == current.id && x.option == current.option);
                    if (eFind != null && eFind.value != current.value)
                    {
                        current.id += "..J1";
                        current.altj = true;

                        // Searches the whole list for the first entry whose id is a prefix of the
                        // new id and whose option matches, which need not be eFind.
                        int findLast = lFusion.FindIndex(x => current.id.StartsWith(x.id) && x.option == current.option);
                        if (findLast > -1)
                        {
                            if (findLast < lFusion.Count - 1)
                            {
                                lFusion.Insert(findLast + 1, current);
                            }
                            else
                            {
                                // When the match is last, insertion goes before it, so the
                                // alternate precedes its original.
                                lFusion.Insert(findLast, current);
                            }
                            
                        }
                    }
                }
            }
            return lFusion;
        }

        /// <summary>
        /// Same rules as the RL-1 list merge; ids found on several federal entries are skipped.
        /// </summary>
        private List<Element> T3_Fusionne_RL16(List<Element> lFusion, List<Element> lque)
        {
            for (int iq = 0; iq < lque.Count; iq++)
            {
                Element current = lque[iq];
                current.altj = false;

                List<Element> lFed = lFusion.FindAll(x => x.id == current.id);

                if (lFed.Count == 0)
                {
                    //RL-16 - Keeping
                    lFusion.Add(current);
                }
                else if (lFed.Count == 1)
                {
                    Element efed = lFed[0];

                    if (current.option == string.Empty)
                    {
                        if (current.value != efed.value)
                        {
                            //J
                            current.id = current.id + "..J1";
                            current.altj = true;
                            InsertSlip(lFusion, current);
                        }
                    }
                    else if (current.option == efed.option)
                    {
                        if (current.value != efed.value)
                        {
                            current.id += "..J1";
                            current.altj = true;
                            InsertSlip(lFusion, current);
                        }
                    }
                    else
                    {
                        lFusion.Add(current);
                    }

                }
            }
            return lFusion;
        }

        /// <summary>
        /// Places the alternate after the first entry whose id prefixes the new id, e.g. "13909"
        /// for "13909..J1". If that entry is last it goes before it instead, and is appended when
        /// nothing matches.
        /// </summary>
        private void InsertSlip(List<Element> lFusion, Element current)
        {
            // Compares ids only, not options, so when several entries share the id the alternate
            // follows the first of them.
            int index = lFusion.FindIndex(x => current.id.StartsWith(x.id));
            if (index > -1)
            {
                if (index < lFusion.Count - 1)
                {
                    lFusion.Insert(index + 1, current);
                }
                else
                {
                    lFusion.Insert(index, current);
                }
            }
            else
            {
                lFusion.Add(current);
            }
        }
    }
}

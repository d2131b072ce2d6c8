using SynoTec.Kw;
using SynoTec.Utiles;
using System.Collections.Generic;

namespace SynoTec.Request
{
    /// <summary>
    /// This class is to create the request for a import in Lanrano, based on the element
    /// displayed on the datagrid (Keywords)
    /// </summary>
    public class Request_T4: Request_All
    {
        /// <summary>
        /// To build the request
        /// </summary>
        /// <param name="client"></param>
        /// <param name="clientid"></param>
        /// <param name="file"></param>
        /// <param name="type"></param>
        /// <param name="taxyear"></param>
        /// <param name="module"></param>
        /// <returns></returns>
        public string Request(Client client, string clientid, string file, string type, string taxyear, string module)
        {
            var s = string.Empty;
            s += Top(clientid, file, type, taxyear, module, client);
            s += Add_info(client);
            s += Bottom();
            return s;
        }

        /// <summary>
        /// Sort out the keyword with and without options - T4
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        private string Add_info(Client client)
        {
            var s = string.Empty;

            // Order matters: employer name, province, exemptions, then plain keywords, then
            // keywords with options.
            s = s + Employer_Name(client, "15079");
            s = s + Province_Empl(client, "12469");
            s = s + Exemptions(client, "14317");
            s = s + No_Options(client);
            s = s + With_Options(client);

            return s;
        }

        //**********************************
        // Keywords with options

        /// <summary>
        /// keyword 15079 will be employer_input(Original) + " " + employernamegot kept
        /// </summary>
        /// <param name="client"></param>
        /// <param name="kwid"></param>
        /// <returns></returns>
        private string Employer_Name(Client client, string kwid)
        {
            int x = client.list_info.FindIndex(delegate (Element e)
            {
                return e.id == kwid;
            });

            var s = string.Empty;

            if (x > -1)
            {
                // The value becomes "<value> <employer>", and a missing or empty value gives "0.00
                // <employer>".
                if (client.list_info[x].value != string.Empty)
                {
                    s = s + client.list_info[x].value + " ";
                }
                else
                {
                    s += "0.00 ";
                }
            }
            else
            {
                s += "0.00 ";
            }

            if (client.employername != string.Empty)
                s += client.employername;


            return kw_start + kwid + "\" insert=\"true" + kw_middl + s + kw_endin;
        }

        /// <summary>
        /// Keyword 12469
        /// </summary>
        /// <param name="client"></param>
        /// <param name="kwid"></param>
        /// <returns></returns>
        private string Province_Empl(Client client, string kwid)
        {
            var s = string.Empty;
            int x = client.list_info.FindIndex(delegate (Element e)
            {
                return e.id == kwid;
            });

            // A missing 12469 writes nothing; when both are set, the option wins over the value.
            if (x > -1)
            {
                if (client.list_info[x].option != string.Empty)
                {
                    s = kw_start + kwid + kw_middl + client.list_info[x].option + kw_endin;
                }
                else
                {
                    s = kw_start + kwid + kw_middl + client.list_info[x].value + kw_endin;
                }
            }
            return s;
        }

        /// <summary>
        /// Several id are written with option, but are one choice only, so compare if the value is true and
        /// write with the option 
        /// </summary>
        /// <param name="client"></param>
        /// <param name="kwid"></param>
        /// <returns></returns>
        private string Exemptions(Client client, string kwid)
        {
            var s = string.Empty;

            // Every 14317 whose value is "1" writes its own inserted line, with the option as the
            // value.
            foreach (Element e in client.list_info.FindAll(x => x.id == kwid))
            {
                if (e.value == "1")
                {
                    s = s + kw_start + kwid + "\" insert=\"true" + kw_middl + e.option + kw_endin;
                }
            }
            return s;
        }

        /// <summary>
        /// All standard keywords
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        private string No_Options(Client client)
        {
            var s1 = string.Empty;
            List<Element> lel = client.list_info.FindAll(x => x.option == string.Empty);

            for (int i = 0; i < lel.Count; i++)
            {
                Element s = lel[i];
                // 16526 is written even with an empty option, though the branch below would write
                // it the same way.
                if (s.id == "16526")
                {
                    s1 = s1 + kw_start + s.id + kw_middl + s.value + kw_endin;
                }
                else if (s.id != "102" && s.id != "103" && s.id != "107" && s.id != "15079")
                {
                    s1 = s1 + kw_start + s.id + kw_middl + s.value + kw_endin;
                }
            }
            return s1;
        }

        /// <summary>
        /// All keywords with options - T4
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        private string With_Options(Client client)
        {
            var s1 = string.Empty;
            List<Element> lel = client.list_info.FindAll(x => x.option != string.Empty);

            for (int i = 0; i < lel.Count; i++)
            {
                Element s = lel[i];
                // An alternate already holds its option ("12512..E113..J1"), as in the T3 and T5
                // builders, so it is written as it is.
                if (s.id.Contains("..J1"))
                {
                    s1 = s1 + kw_start + s.id + kw_middl + s.value + kw_endin;
                    continue;
                }
                switch (s.id)
                {
                    // 12469 and 14317 were already written by Province_Empl and Exemptions.
                    case "12469":
                        {
                           break; // the employer province will be treated in top part of kw_exec
                        }
                    case "14317":
                        {
                            // the job_starting_end date was treated before to get the exemption
                            break;
                        }
                    case "14364":
                        {
                            // Value "A" is sent as 1, and any other value as 4.
                            if (s.value == "A")
                                s1 = s1 + kw_start + s.id + "..E" + s.option + kw_middl + "1" + kw_endin;
                            else
                                s1 = s1 + kw_start + s.id + "..E" + s.option + kw_middl + "4" + kw_endin;
                            break;
                        }
                    case "12512":
                        {
                            s1 = s1 + kw_start + s.id + "..E" + s.option + kw_middl + s.value + kw_endin;
                            break;
                        }
                    case "15633": // allowancce for utilities in the north only in zone 3 , 12 months worked - home at 0 at start of file
                        {
                            // Only option "1" is sent; every other option for 15633 is dropped.
                            if (s.option == "1")
                                s1 = s1 + kw_start + s.id + "..E" + s.option + kw_middl + s.value + kw_endin;
                            break;
                        }

                    default:
                        {
                            // Default form: id..E<option> with the value as is, and no insert
                            // attribute, unlike the T3 and T5 builders.
                            s1 = s1 + kw_start + s.id + "..E" + s.option + kw_middl + s.value + kw_endin;
                            break;
                        }
                }
            }
            return s1;
        }
    }
}

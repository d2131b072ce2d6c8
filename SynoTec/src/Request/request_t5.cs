using SynoTec.Kw;
using SynoTec.Utiles;
using System.Linq;

namespace SynoTec.Request
{
    /// <summary>
    /// This class is to create the request for a import in Lanrano, based on the element
    /// displayed on the datagrid (Keywords)
    /// </summary>
    public class Request_T5: Request_All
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
        /// Add the keyword and options to the start part
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        private string Add_info(Client client)
        {
            var s = string.Empty;
            // Same header keywords as T3: the client option in 12461 and the employer in 12458.
            s = s + "<KW id=\"12461\" insert=\"true\">" + client.option + "</KW>\n";
            s = s + kw_start + "12458" + kw_middl + client.employername + kw_endin;

            foreach (Element e in client.list_info)
            {
                // id 12462 need to be 2, in case this id is coded as Regular
                if (e.id == "12462")
                {
                    // 12462 with value "2" becomes 12462=50 plus 14583=1; any other 12462 value
                    // writes nothing.
                    if (e.value == "2")
                    {
                        s = s + kw_start + e.id + kw_middl + "50" + kw_endin; // new code 2017
                        s = s + kw_start + "14583"+ kw_middl + "1" + kw_endin; // new code 2017
                    }
                }
                else if (e.id != "102" && e.id != "103" && e.id != "107")
                {
                    if (e.option == string.Empty)
                    {
                        s = s + kw_start + e.id + kw_middl + e.value + kw_endin;
                    }
                    else
                    {
                        s += With_Options(e);
                    }
                }

            }
            return s;
        }

        private string With_Options(Element s)
        {
            var sb = string.Empty;

            // Same rules as the T3 builder: 14364 and 14365 are dropped, and "..J1" ids keep no
            // suffix.
            if (s.id != "14364" && s.id != "14365")
            {
                if (s.id.Contains("..J1") == false)
                {
                    sb = sb + kw_start + s.id + "..E" + s.option + "\" insert=\"true" + kw_middl + s.value + kw_endin;
                }
                else
                {
                    sb = sb + kw_start + s.id + kw_middl + s.value + kw_endin;
                }
            }
            return sb;
        }
    }
}

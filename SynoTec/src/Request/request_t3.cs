using SynoTec.Kw;
using SynoTec.Utiles;
using System.Linq;

namespace SynoTec.Request
{
    /// <summary>
    /// This class is to create the request for a import in Lanrano, based on the element
    /// displayed on the datagrid (Keywords)
    /// </summary>
    public class Request_T3: Request_All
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
            // Header, body and footer are appended in that order; the body comes from this class's
            // own Add_info.
            var s = string.Empty;
            s += Top(clientid, file, type, taxyear, module, client);
            s += Add_info(client);
            s += Bottom();
            return s;
        }

        private string Add_info(Client client)
        {
            var s = string.Empty;

            //***** To force id 12461 at 2 and fill 12458 with the employer
            s = s + "<KW id=\"12461\" insert=\"true\">" + client.option + "</KW>\n";
            s = s + kw_start + "12458" + kw_middl + client.employername + kw_endin;

            foreach (Element e in client.list_info)
            {
                // id 12462 need to be 2, in case this id is coded as Regular
                if (e.id == "12462")
                {
                    // Only the value "2" is skipped; any other 12462 value is also left out,
                    // because this branch writes nothing.
                    if (e.value == "2")
                        continue;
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

            // IDs 14364 and 14365 give no output when they carry an option.
            if (s.id != "14364" && s.id != "14365")
            {
                // An id holding "..J1" is already fully qualified and is written without an "..E"
                // suffix.
                if (s.id.Contains("..J1") == false)
                {
                    // The option becomes the suffix, so id 123 with option 2 gives id="123..E2"
                    // insert="true".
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

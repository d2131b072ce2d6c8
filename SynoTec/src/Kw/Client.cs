/*
 * Holds one person read from a slip: identity fields, employer name, the option that the T3 and T5
 * request builders write as keyword 12461, and the list of keyword values.
 */
using System.Collections.Generic;


namespace SynoTec.Kw
{
    public class Client
    {
        public string firsname      = string.Empty;
        public string lastname      = string.Empty;
        public string sin           = string.Empty;
        public string employername  = string.Empty;
        public string notes         = string.Empty;

        public string groupe        = string.Empty;
        public string option        = string.Empty;
        public List<Element> list_info  = new List<Element>();

        public Client() { }

    }
}

/*
 * One keyword value on a Client, written by the request builders as a KW line from its id and
 * value, with extra handling when option is set.
 */
namespace SynoTec.Kw
{
    public class Element
    {
        public bool altj;
        public string id = string.Empty;
        public string kwname = string.Empty;
        public string value = string.Empty;
        public string groupe = string.Empty;
        public string option = string.Empty;
        public string enu = string.Empty;
        public string description = string.Empty;

        public Element() { }
    }
}

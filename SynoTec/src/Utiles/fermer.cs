using System.IO;
using System.Xml.Serialization;
using SynoTec.Gestion;
using SynoTec.Utiles;

namespace SynoTec.Utiles
{
    /// <summary>
    /// Class to save data and actions to output mode when closing the form
    /// </summary>
    public static class Fermer
    {

        /// <summary>
        /// Serialization
        /// </summary>
        /// <param name="prefs"></param>
        public static void Save_Config(Prefs prefs)
        {
            // A null prefs leaves any saved file as it is.
            if (prefs == null)
            {
                return;
            }
            try
            {
                if (!Directory.Exists(Vars.CONFIG_PATH))
                    Directory.CreateDirectory(Vars.CONFIG_PATH);

                var ser = new XmlSerializer(prefs.GetType());
                // FileMode.Create replaces the whole file, so an error during writing can leave a
                // partial file, and the catch hides it.
                using (Stream stream = File.Open(Vars.CONFIG, FileMode.Create))
                {
                    ser.Serialize(stream, prefs);
                }
            }
            catch { }
        }
    }
}

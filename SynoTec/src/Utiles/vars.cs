/*
 * Fixed paths: the keyword XML folder beside the executable and the Config.xml preferences file
 * under common application data.
 */
using System;
using System.Windows.Forms;

namespace SynoTec.Utiles
{
    public static class Vars
    {
        public static string PATH = Application.StartupPath + @"\XML";
        public static string CONFIG_PATH = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\LanraNo\DT Import\";
        public static string CONFIG = CONFIG_PATH + "Config.xml";
    }
}

using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using BralaRia.Gestion;
using Global = BralaRia.Static.CtlVariables.Global;

namespace BralaRia.Utiles
{
    /// <summary>
    /// Files of the program: letters and templates (Latin-1, as Fcts.Save writes them) and the
    /// preferences (Config.xml in the user's application data).
    /// </summary>
    public static class Utility
    {
        static readonly string CONFIG = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LanraNo", "BralaRia", "Config.xml");

        /// <summary> Text of the file, or an empty string when it does not exist </summary>
        public static string Open_File(string path)
        {
            if (!File.Exists(path))
                return string.Empty;
            return File.ReadAllText(path, Encoding.GetEncoding("ISO-8859-1"));
        }

        /// <summary> Asks for a letter of the tax year; null when cancelled </summary>
        public static string GetFile(string taxyear)
        {
            string yy = Calculs.Get_Year_Last_Two_Digits(taxyear);
            using (var d = new OpenFileDialog())
            {
                d.InitialDirectory = Global.DEFAULT_PATH;
                d.Filter = (Global.PROG_LANGUE == "e" ? "Client letters" : "Lettres au client") + " (*." + yy + "E, *." + yy + "F)|*." + yy + "?|*.*|*.*";
                return d.ShowDialog() == DialogResult.OK ? d.FileName : null;
            }
        }

        /// <summary> Asks for a bitmap (logo, signature); null when cancelled </summary>
        public static string Get_Bitmap()
        {
            using (var d = new OpenFileDialog { Filter = "Bitmap (*.bmp)|*.bmp" })
            {
                return d.ShowDialog() == DialogResult.OK ? d.FileName : null;
            }
        }

        /// <summary> The saved preferences; null when there are none or they cannot be read </summary>
        public static Config Open_Preferences()
        {
            if (!File.Exists(CONFIG))
                return null;
            try
            {
                using (Stream reader = File.OpenRead(CONFIG))
                    return (Config)new XmlSerializer(typeof(Config)).Deserialize(reader);
            }
            catch (Exception) { return null; }
        }

        public static void Save_Config(Config config)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CONFIG));
            using (Stream stream = File.Open(CONFIG, FileMode.Create))
                new XmlSerializer(typeof(Config)).Serialize(stream, config);
        }
    }
}

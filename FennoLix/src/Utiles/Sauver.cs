/*
 * Writes data to disk. Preferences go as XML to the shared configuration file. A Client is written
 * with BinaryFormatter, either to its stored path or to one picked in a save dialog, and is then
 * told its new file.
 */
using FennoLix.Clients;
using FennoLix.Gestion;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System;

namespace FennoLix.Utiles
{
    public static class Sauver
    {
        /// <summary>
        /// A null argument does nothing, and any failure while creating the folder or writing is
        /// swallowed, so the caller gets no signal. An unknown language code is reset to French
        /// before saving.
        /// </summary>
        public static void Preference_Save(Prefs prefs)
        {
            if (prefs is null) return;
            try
            {
                if (prefs.program_langue != Const.ENG && prefs.program_langue != Const.FRA)
                {
                    prefs.program_langue = Const.FRA;
                }
                if (!Directory.Exists(Const.CONFIG_PATH))
                {
                    Directory.CreateDirectory(Const.CONFIG_PATH);
                }
                XmlSerializer serial = new XmlSerializer(prefs.GetType());

                using (Stream stream = File.Open(Const.CONFIG, FileMode.Create))
                {
                    serial.Serialize(stream, prefs);
                 }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns true for a null client and when serialization succeeds. The file is opened
        /// before the try, so an error opening it reaches the caller instead of yielding false.
        /// Set_File runs only after a successful write.
        /// </summary>
        public static bool Client_Save(Client client)
        {
	        bool response = true;
	        if (client != null)
	        {
		        string filename = client.fullpath;
		        FileStream stream = new FileStream(filename, FileMode.Create);
		        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf;
                bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		        try
		        {
			        bf.Serialize(stream, client);
			        client.Set_File(filename);
		        }
                catch (Exception)
		        {
			        response = false;
		        }
                finally
                {
                    stream.Close();
                }
	        }
	        return response;
        }

        /// <summary>
        /// The dialog starts from the client's current path. Only OK or Yes continues; any other
        /// result returns false without writing. A null client still returns true.
        /// </summary>
        public static bool Client_Save_As(Client client)
        {
	        bool response = true;
	        if (client != null)
	        {
		        SaveFileDialog saveFileDialog = new SaveFileDialog();
		        saveFileDialog.Filter = Const.FILTER;
		        saveFileDialog.FileName = client.fullpath;

		        DialogResult d = saveFileDialog.ShowDialog();
		        if(d == DialogResult.OK || d == DialogResult.Yes)
		        {
			        string filename = saveFileDialog.FileName;
			        FileStream stream = new FileStream(filename, FileMode.Create);
			        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf;
                    bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			        try
			        {
				        bf.Serialize(stream, client);
				        client.Set_File(filename);
                        response = true;
			        }
                    catch (Exception)
			        {
				        response = false;
			        }
			        finally
			        {
				        stream.Close();
			        }
		        }
		        else
		        {
			        response = false;
		        }
	        }
	        return response;
        }
    }
}

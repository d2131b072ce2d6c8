/*
 * Sends an XML buffer for one client into DT Max through the SDK and reports the outcome on the
 * main form. Imports hands the file, client ID and request to the SDK and gets back an error
 * string. Get_Errors keeps only the text between the IMPORT_RESPONSE tags, and whether that text
 * is empty decides between the error message and the success message.
 */
namespace SynoTec.DB
{
    using SynoTec.Forms;
    using SynoTec.Warnings;
    using DtMaxSdkLib;
    using System;

    public class Import
    {
        private readonly MainForm f1;
        public Import(MainForm form1)
        {
            this.f1 = form1;
        }
        /// <summary>
        /// Import the info in DT Max
        /// </summary>
        /// <param name="dtmax"></param>
        /// <param name="clientid"></param>
        /// <param name="file"></param>
        /// <param name="request"></param>
        public void Imports(DtMaxCom dtmax, string clientid, string file, string request)
        {
            try
            {
                string errors = string.Empty;
                // The SDK fills errors by reference. Any exception from this call is swallowed by
                // the catch below, so neither message is shown.
                dtmax.DtSdk_XMLImportClientBuffer(file, clientid, request, ref errors);

                if (this.Get_Errors(errors) != string.Empty)
                {
                    Informations.Export_With_Errors(this.f1, errors);
                }
                else
                {
                    Informations.Export_Done(this.f1);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Capture error messages during import
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private string Get_Errors(string response)
        {
            string errors = string.Empty;
            // An empty response, or one without the opening tag, leaves errors empty and so counts
            // as an import with no errors.
            if (response != string.Empty)
            {
                string openTag = "<IMPORT_RESPONSE>";
                string closeTag = "</IMPORT_RESPONSE>";
                if (response.Contains(openTag))
                {
                    errors = response.Substring(response.IndexOf(openTag) + openTag.Length);
                }
                if (errors != string.Empty && errors.Contains(closeTag))
                {
                    // Example: " <IMPORT_RESPONSE> Bad SIN </IMPORT_RESPONSE>" is cut just after
                    // the open tag, then at the close tag, and trimmed to "Bad SIN".
                    errors = errors.Remove(errors.IndexOf(closeTag)).Trim();
                }
            }
            return errors;
        }
    }
}

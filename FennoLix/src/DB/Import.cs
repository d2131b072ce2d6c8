using FennoLix.Warnings;
using DtMaxSdkLib;
using System;

namespace FennoLix.DB
{
    public class Import
    {
        public Import()
        { }

        #region BD_IMPORT
        /// <summary>
        /// Failures are swallowed and the SDK result text is dropped, so the caller learns nothing
        /// of the outcome.
        /// </summary>
        public void Imports(DtMaxCom dtmax, string clientid, string file, string request, string info)
        {
            try
            {
                string result = string.Empty;
                dtmax.DtSdk_XMLImportClientBuffer(file, clientid, request, ref result);
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}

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
        /// Failures are passed on to the caller; the SDK result text is dropped.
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
                throw;
            }
        }
        #endregion
    }
}

namespace SynoTec.DB
{
    using DtMaxSdkLib;
    using System;

    public class Export
    {
        /// <summary>
        /// Retrieve clientid based on SIN
        /// </summary>
        /// <param name="dtmax"></param>
        /// <param name="sin"></param>
        /// <returns></returns>
        public string GetClientID(DtMaxCom dtmax, string sin)
        {
            // Stays empty when the SDK finds no client or throws, so callers treat an empty result
            // as "not found".
            string clientid = string.Empty;

            try
            {
                // The second argument is passed empty; the SDK writes the result through the ref
                // argument.
                dtmax.DtSdk_SINLookup(sin, string.Empty, ref clientid);
            }
            catch (Exception)
            {
            }

            return clientid;
        }
        /// <summary>
        /// get the family file name based on the clientid
        /// </summary>
        /// <param name="dtmax"></param>
        /// <param name="clientid"></param>
        /// <returns></returns>
        public string GetFamilyFile(DtMaxCom dtmax, string clientid)
        {
            string filename = string.Empty;

            try
            {
                // SDK failures are swallowed; an empty file name means no family file was found.
                dtmax.DtSdk_GetFamilyFilenameForClientID(clientid, ref filename);
            }
            catch (Exception)
            {
            }

            return filename;
        }
        /// <summary>
        /// Retrieve general information in the familly slips (nas, name, firstname)
        /// </summary>
        /// <param name="dtmax"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public string GetFamilyInfo(DtMaxCom dtmax, string filename)
        {
            string response = string.Empty;
            // Not wrapped in try, so SDK errors reach the caller.
            dtmax.DtSdk_GetFamilyInformation(filename, ref response);
            return response;
        }
    }
}

/*
 * Wraps SDK lookups that lead from a SIN to a client id, from a client id to its family file name,
 * and from that file name to the family information text. Each returns an empty string when the
 * SDK call throws; only the SIN lookup also shows an error.
 */
using FennoLix.Warnings;
using DtMaxSdkLib;
using System;

namespace FennoLix.DB
{
    public class Export
    {
        #region GET
        public string GetClientID(DtMaxCom dtmax, string sin, string langue)
        {
            string clientid = string.Empty;
            try
            {
                dtmax.DtSdk_SINLookup(sin, string.Empty, ref clientid);
            }
            catch (Exception)
            {
                Erreurs.E03_RequestSinTooMany(langue, sin);
            }
            return clientid;
        }
        public string GetFamilyFile(DtMaxCom dtmax, string clientid)
        {
            string filename = string.Empty;
            try
            {
                dtmax.DtSdk_GetFamilyFilenameForClientID(clientid, ref filename);
            }
            catch (Exception)
            {
            }
            return filename;
        }
        public string GetFamilyInfo(DtMaxCom dtmax, string filename)
        {
            string info = string.Empty;
            try
            {
                dtmax.DtSdk_GetFamilyInformation(filename, ref info);
            }
            catch (Exception)
            {
            }
            return info;
        }
        /// <summary>
        /// Codes 1 to 4 map to the labels HH, SPS, DEP_HH and DEP_SPS; any other code, including
        /// null, gives an empty string.
        /// </summary>
        public string GetRelation(string index)
        {
            string relation = string.Empty;
            switch (index)
            {
                case "1": relation = "HH"; break;
                case "2": relation = "SPS"; break;
                case "3": relation = "DEP_HH"; break;
                case "4": relation = "DEP_SPS"; break;
            }
            return relation;
        }
        #endregion
    }
}

/*
 * Owns the SDK COM object and its session state for the main form. Open initializes the SDK with
 * the data path and password from the form's preferences, then logs in with the user, password,
 * module, tax year and language. connexion_active becomes true only once the login call returns,
 * and Close exits the SDK only while that flag is set. A failure to create the COM object in the
 * constructor is swallowed, leaving dtmax null.
 */
using FennoLix.Forms;
using FennoLix.Utiles;
using FennoLix.Warnings;
using DtMaxSdkLib;
using System;
using System.Runtime.InteropServices;

namespace FennoLix.DB
{
    public class Requete
    {
        private readonly MainForm f1;
        public DtMaxCom dtmax;
        public bool connexion_active = false;
        public string clientid = string.Empty;

        public Requete(MainForm form1)
        {
            f1 = form1;
            try
            {
                dtmax = new DtMaxCom();
            }
            catch (Exception)
            {
            }
        }

        public void Open()
        {
            connexion_active = false;
            SByte lang = (SByte)f1.pref.language;

            try
            {
                dtmax.DtSdk_Initialize(f1.pref.datapath, f1.pref.sdkpswd);
            }
            catch (Exception)
            {
                connexion_active = false;
            }

            try
            {
                dtmax.DtSdk_SecureLogin(f1.pref.user, f1.passwrd,
                    f1.pref.module, f1.pref.taxyear, lang);
                connexion_active = true;
            }
            catch (Exception ex)
            {
                Avertissement.W01_MissingInfoToConnectToSDK(f1.pref.program_langue, ex.Message);
            }
        }

        public void Close()
        {
            try
            {
                if (connexion_active)
                {
                    dtmax.DtSdk_Exit();
                    connexion_active = false;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

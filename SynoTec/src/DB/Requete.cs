/*
 * Owns the DT Max SDK COM object and the login state that the rest of the program reads. Open
 * first initializes the SDK with the saved data path and SDK password, then logs in with the saved
 * user, the password typed on the form, the module, the tax year and the language. isActive
 * records whether that login succeeded, and Close calls Exit only while it is true.
 */
namespace SynoTec.DB
{
    using SynoTec.Forms;
    using SynoTec.Warnings;
    using DtMaxSdkLib;
    using System;
    using System.Runtime.InteropServices;

    public class Requete
    {
        private readonly MainForm f1;
        #region public field
        public DtMaxCom dtmax;       // -- communication interface
        public bool isActive;       // -- status of the connection interface
        public string clientid = string.Empty;       // -- Client ID
        #endregion

        public Requete(MainForm form1)
        {
            this.f1 = form1;
            try
            {
                // If the COM object can't be created, dtmax stays null and the failure is silent.
                this.dtmax = new DtMaxCom();
            }
            catch (Exception) { }
        }
        /// <summary>
        /// open connection with DT Max
        /// </summary>
        public void Open()
        {
            this.isActive = false;
            // Cast to sbyte before the login call; for example 'F' is 70.
            sbyte langue = (sbyte)this.f1.pref.language;

            try
            {
                // A failed initialize is ignored here, and the login below is still tried.
                this.dtmax.DtSdk_Initialize(this.f1.pref.datapath, this.f1.pref.sdkpswd);
            }
            catch (Exception)
            {
                this.isActive = false;
            }

            try
            {
                this.dtmax.DtSdk_SecureLogin(this.f1.pref.user, this.f1.txtPwd.Text, this.f1.pref.module, this.f1.pref.taxyear, langue);
                // Reached only when SecureLogin returns without throwing.
                this.isActive = true;
            }
            catch (Exception ex)
            {
                Avertissement.Missing_DataInfo(this.f1, ex.Message);
            }
        }

        /// <summary>
        /// close conneciton with DT Max
        /// </summary>
        public void Close()
        {
            try
            {
                if (this.isActive)
                {
                    // isActive is cleared only after Exit returns; if Exit throws, it stays true.
                    this.dtmax.DtSdk_Exit();
                    this.isActive = false;
                }
            }
            catch (Exception) { }
        }

    }
}

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Calc;
using System;
using System.Reflection;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.Manager
{
    /// <summary>
    /// Defines common SDK based methods for the Manager.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface IManagerSDK
    {
        /// <summary>
        /// Creates a new return file.
        /// </summary>
        /// <param name="path">The file path to create the return file.</param>
        /// <returns></returns>
        IDataRequest CreateReturn(string path = null);
        /// <summary>
        /// Opens a return file.
        /// </summary>
        /// <param name="path">The return path to open.</param>
        /// <param name="pass">The password to open the return.</param>
        /// <returns></returns>
        IDataRequest OpenReturn(string path, string pass = null);
        /// <summary>
        /// Saves a return file.
        /// </summary>
        /// <param name="filingID">The file to save.</param>
        /// <param name="path">The file path to save to.</param>
        /// <returns></returns>
        bool SaveReturn(Guid filingID, string path = null);
        /// <summary>
        /// Closes a return file.
        /// </summary>
        /// <param name="filingID">The file to close.</param>
        /// <returns></returns>
        bool CloseReturn(Guid filingID);
        /// <summary>
        /// Cleans up any remaining providers.
        /// </summary>
        void CleanProviders();
        /// <summary>
        /// Runs the calc process for a return request.
        /// </summary>
        /// <param name="request">The data request to use.</param>
        /// <param name="cache">Flag to determine if the cached calc data should be used; otherwise, it is always reprocessed.</param>
        /// <returns></returns>
        ICalcData RunCalc(IDataRequest request, bool cache = true);
        /// <summary>
        /// Runs the DDM process for a return request.
        /// </summary>
        /// <param name="request">The data request to use.</param>
        /// <param name="evalMode">The evaluation mode to use.</param>
        /// <param name="cache">Flag to determine if the cached calc data should be used; otherwise, it is always reprocessed.</param>
        /// <returns></returns>
        IDDMData RunDDM(IDataRequest request, DDMEvaluationMode evalMode, bool cache = true);
        /// <summary>
        /// Carries forward a return.
        /// </summary>
        /// <param name="type">The tax type of the return.</param>
        /// <param name="taxYear">The tax year of the return.</param>
        /// <param name="oldFileName">The old file name.</param>
        /// <param name="newFileName">The new file name.</param>
        /// <param name="chLang">The language code of the return.</param>
        /// <param name="oldPassword">The file password.</param>
        /// <returns></returns>
        IFilingData CarryForwardTT(TaxTypeEnum type, short taxYear, string oldFileName, string newFileName,
            char chLang, string oldPassword = null);
        /// <summary>
        /// Carries forward a return from a source.
        /// </summary>
        /// <param name="taxType">The tax type of the return.</param>
        /// <param name="taxYear">The tax year of the return.</param>
        /// <param name="fileName">The file to use.</param>
        /// <param name="filePassword">The file password.</param>
        /// <returns></returns>
        IFilingData CarryForwardFrom(TaxTypeEnum taxType, short taxYear, string fileName, string filePassword = null);
    }
}

using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    /// <summary>
    /// Carries a legacy (flat or TurboTax) return of the previous year forward into filing data;
    /// no current provider interface holds this job. Implemented by LegacyProvider, called by
    /// ManagerSDK.
    /// </summary>
    public interface ILegacyProvider
    {
        IFilingData CarryForward(TaxTypeEnum taxType, short taxYear, string oldFileName, string oldPassword = null);
        IFilingData CarryForwardTT(TaxTypeEnum taxType, short taxYear, string oldFileName, string newFileName, char cLang, int famIndx, string oldPassword = null);
    }
}

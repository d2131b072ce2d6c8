using System;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.Manager
{
    /// <summary>
    /// The carry-forward half of <see cref="ManagerSDK"/>: the legacy provider
    /// (ServiceProvider.LOCAL's LegacyProvider) reads the old return and hands back the new
    /// year's filing.
    /// </summary>
    public partial class ManagerSDK
    {
        private static readonly ILegacyProvider legacy = (ILegacyProvider)ResolveService<ILegacyProvider>();

        /// <summary>
        /// Carries forward a return of the TurboTax kind into newFileName; its first family.
        /// </summary>
        /// <exception cref="InvalidCastException">Thrown when the legacy provider is unavailable.</exception>
        public IFilingData CarryForwardTT(TaxTypeEnum type, short taxYear, string oldFileName, string newFileName,
            char chLang, string oldPassword = null)
        {
            if (legacy == null) throw new InvalidCastException();
            return legacy.CarryForwardTT(type, taxYear, oldFileName, newFileName, chLang, 0, oldPassword);
        }

        /// <summary>
        /// Carries forward a return from a source.
        /// </summary>
        /// <exception cref="InvalidCastException">Thrown when the legacy provider is unavailable.</exception>
        public IFilingData CarryForwardFrom(TaxTypeEnum taxType, short taxYear, string fileName, string filePassword = null)
        {
            if (legacy == null) throw new InvalidCastException();
            return legacy.CarryForward(taxType, taxYear, fileName, filePassword);
        }
    }
}

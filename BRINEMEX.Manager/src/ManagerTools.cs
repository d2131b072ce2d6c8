using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using PCL = BRINEMEX.Portable.Data;
using BRINEMEX.Utilities;

namespace BRINEMEX.Manager
{
    /// <summary>
    /// Implements common functionality for dealing with libraries and XStream API.
    /// </summary>
    public static class ManagerTools
    {
        /// <summary>
        /// Stays null if the service cannot be resolved; nothing here replaces it later.
        /// </summary>
        private static readonly IConversionProvider xLegacy;

        /// <summary>
        /// Runs once per AppDomain on first use of ManagerTools, and resolution failures are
        /// swallowed so the type still loads.
        /// </summary>
        static ManagerTools()
        {
            try
            {
                // When this lookup fails, SearchHelp later throws a NullReferenceException on
                // xLegacy.
                xLegacy = ServiceLocator.Current.GetInstance<IConversionProvider>();
            }
            catch
            {
            }
        }

        #region IO Methods

        /// <summary>
        /// Gets the store for the tax type and year provided.
        /// </summary>
        /// <param name="taxType">The tax type of the store.</param>
        /// <param name="taxYear">The tax year of the store.</param>
        public static ILibraryStore GetStore(TaxTypeEnum taxType, short taxYear) => StoreFactory.GetStore(taxType, taxYear);

        /// <summary>
        /// Searches the help file for the search text provided.
        /// </summary>
        /// <param name="search">The search text.</param>
        /// <returns></returns>
        public static string SearchHelp(string search) => xLegacy.SearchHelp(search);

        #endregion
    }
}

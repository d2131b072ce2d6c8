using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.IO
{
    /// <summary>
    /// Specifies the keyword and year range that a data healing entry point is designed for.
    /// </summary>
    public class KeywordHealSpecAttribute : ConversionSpecAttribute
    {
        #region Constructors
        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="keywordID">The keyword this healing supports.</param>
        /// <param name="taxType">The tax system that this healing supports.</param>
        /// <param name="fromYear">The minimum year this healing supports.</param>
        public KeywordHealSpecAttribute(int keywordID, TaxTypeEnum taxType, short fromYear)
            : base(taxType, fromYear)
        {
            KeywordID = keywordID;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The keyword this healing supports.
        /// </summary>
        public int KeywordID { get; private set; }
        #endregion
    }
}

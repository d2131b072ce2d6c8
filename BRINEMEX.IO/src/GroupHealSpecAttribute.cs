using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.IO
{
    /// <summary>
    /// Specifies the group and year range that a data healing entry point is designed for.
    /// </summary>
    public class GroupHealSpecAttribute : ConversionSpecAttribute
    {
        #region Constructors
        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="groupID">The group this healing supports.</param>
        /// <param name="taxType">The tax system that this healing supports.</param>
        /// <param name="fromYear">The minimum year this healing supports.</param>
        public GroupHealSpecAttribute(int groupID, TaxTypeEnum taxType, short fromYear)
            : base(taxType, fromYear)
        {
            GroupID = groupID;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The group this healing supports.
        /// </summary>
        public int GroupID { get; private set; }
        #endregion
    }
}

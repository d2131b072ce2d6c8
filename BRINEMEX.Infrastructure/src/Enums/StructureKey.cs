/*
 * Integer keys of top-level data structures, in the range 1000300–1000619.
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public enum StructureKey
    {
        Review = 1000300,
        /// <summary>
        /// Tax and Filing are 100 apart, and the Autofill family takes 1000600–1000602.
        /// </summary>
        Tax = 1000400, //DataStructureEnum.TaxReturn
        Filing = 1000500, //DataStructureEnum.Filing
        Autofill = 1000600, //DataStructureEnum.Autofill
        AutofillQC = 1000601, //DataStructureEnum.Autofill
        OnBalance = 1000602, //DataStructureEnum.Autofill
        CarryForward = 1000605,
        // Names the other parts use that this list lacked (new values).
        HealthBudgetAssessment = 1000606,
        /// <summary>
        /// From HealthBudgetAssessment 1000606 on, each key is one more than the previous, ending
        /// at 1000619.
        /// </summary>
        SchoolBoard = 1000607,
        TaxResult = 1000608,
        TaxReturn = 1000609,
        UCAAmou = 1000610,
        UCAUsed_G73 = 1000611,
        UpdateSocialBenefits = 1000612,
        UpdateSocialBenefits2 = 1000613,
        UpdateTransmit = 1000614,
        groupCurrentSetItems = 1000615,
        groupCurrentSetItemsValErrors = 1000616,
        groupLastCalcIn = 1000617,
        groupSetItemsLevel = 1000618,
        groupSetItemsValErrors = 1000619,
    }
}

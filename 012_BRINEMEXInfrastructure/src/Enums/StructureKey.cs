namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Large fixed key numbers; keep them unchanged since other data refers to them.
    /// </summary>
    public enum StructureKey
    {
        Review = 1000300,
        Tax = 1000400, //DataStructureEnum.TaxReturn
        Filing = 1000500, //DataStructureEnum.Filing
        Autofill = 1000600, //DataStructureEnum.Autofill
        AutofillQC = 1000601, //DataStructureEnum.Autofill
        OnBalance = 1000602, //DataStructureEnum.Autofill
        CarryForward = 1000605,
    }
}

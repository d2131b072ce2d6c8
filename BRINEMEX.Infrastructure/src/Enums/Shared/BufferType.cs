namespace BRINEMEX.Infrastructure.Enums.Shared
{
    /// <summary>
    /// Kind of buffer exchanged; NA is the default.
    /// </summary>
    public enum BufferType
    {
        NA,
        CarryForward,
        BarCode,
        Analysis,
        Paragraph,
        EFileCRA,
        EFileMRQ,
        EFileALB,
        // Names the other parts use that this list lacked (new values).
        AB = 8,
        BarCodeFederal = 9,
        CRA = 10,
        Confirmation = 11,
    }
}

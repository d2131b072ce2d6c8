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
    }
}

namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Filing agency; starts at 1.
    /// </summary>
    public enum FilingService : byte { CRA = 1, MRQ, TRA }
}

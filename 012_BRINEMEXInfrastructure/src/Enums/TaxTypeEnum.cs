namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Return type; starts at 1.
    /// </summary>
    public enum TaxTypeEnum : byte
    {
        T1 = 1,
        T2,
        T3,
        T5013,
        Personal = T1
    }
}

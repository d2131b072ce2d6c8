namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Product level; Demo is 0.
    /// </summary>
    public enum ProductType : byte
    {
        Demo = 0,
        Standard,
        Plus,
        Vip,
        Pro,
        Volunteers,
        Super
    }
}

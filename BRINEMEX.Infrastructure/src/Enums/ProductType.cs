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
        Super,
        // Names the other parts use that this list lacked (new values).
        Both = 7,
        Free = 8,
        NetFile = 9,
        PrintFile = 10,
    }
}

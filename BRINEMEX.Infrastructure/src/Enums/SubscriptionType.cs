namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Bit flags: values are powers of two so types can be combined with OR.
    /// </summary>
    public enum SubscriptionType : byte
    {
        // Note: To OR multiple types together
        Efile = 1,
        Print = 2,
        Netfile = 4,
    }
}

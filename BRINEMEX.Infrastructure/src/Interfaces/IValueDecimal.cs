/*
 * Decimal value item with a nullable value, an optional minimum and maximum, and an amount mask
 * string.
 */
namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IValueDecimal : IValueItem
    {
        decimal? Value { get; }
        decimal? MinValue { get; }
        decimal? MaxValue { get; }
        string AmountMask { get; }
    }
}

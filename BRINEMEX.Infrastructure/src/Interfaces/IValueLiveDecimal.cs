/*
 * Live decimal value that redeclares the value, minimum, maximum and amount mask of IValueDecimal
 * with setters.
 */
namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IValueLiveDecimal : IValueDecimal
    {
        new decimal? Value { get; set; } //dynamic
        new decimal? MinValue { get; set; } //dynamic
        new decimal? MaxValue { get; set; } //dynamic
        new string AmountMask { get; set; } //dynamic
    }
}

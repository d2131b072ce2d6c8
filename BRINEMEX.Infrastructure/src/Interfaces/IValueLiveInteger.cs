/*
 * Live integer value with a settable value, minimum and maximum over IValueInteger.
 */
namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IValueLiveInteger : IValueInteger
    {
        new int? Value { get; set; } //dynamic
        new int? MinValue { get; set; } //dynamic
        new int? MaxValue { get; set; } //dynamic
    }
}

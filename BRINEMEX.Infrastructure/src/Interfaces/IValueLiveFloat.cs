/*
 * Live double value with a settable value, minimum and maximum over IValueFloat.
 */
namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IValueLiveFloat : IValueFloat
    {
        new double? Value { get; set; } //dynamic
        new double? MinValue { get; set; } //dynamic
        new double? MaxValue { get; set; } //dynamic
    }
}

/*
 * Integer value item with a nullable value and an optional minimum and maximum.
 */
namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IValueInteger : IValueItem
    {
        int? Value { get; }
        int? MinValue { get; }
        int? MaxValue { get; }
    }
}

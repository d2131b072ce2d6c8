/*
 * Double value item with a nullable value and an optional minimum and maximum.
 */
namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IValueFloat : IValueItem
    {
        double? Value { get; }
        double? MinValue { get; }
        double? MaxValue { get; }
    }
}

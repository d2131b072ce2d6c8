/*
 * Boolean value item whose Value is nullable, so it can be unset.
 */
namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IValueBoolean : IValueItem
    {
        bool? Value { get; }
    }
}

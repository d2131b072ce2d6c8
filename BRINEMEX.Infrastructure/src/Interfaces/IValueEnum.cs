/*
 * Enumeration value item that stores the selected option as a nullable ushort.
 */
namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IValueEnum : IValueItem
    {
        ushort? Value { get; }
    }
}

/*
 * Live enumeration value whose nullable ushort Value gains a setter.
 */
namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IValueLiveEnum : IValueEnum
    {
        new ushort? Value { get; set; } //dynamic
    }
}

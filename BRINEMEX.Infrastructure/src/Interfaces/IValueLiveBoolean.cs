/*
 * Live Boolean value whose nullable Value gains a setter over IValueBoolean.
 */
namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IValueLiveBoolean : IValueBoolean
    {
        new bool? Value { get; set; } //dynamic
    }
}

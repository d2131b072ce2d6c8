/*
 * A return field's note text, with a flag byte and a change marker.
 */
namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IReturnNote
    {
        string Note { get; }
        byte Flag { get; }
        bool HasChanged { get; }
    }
}

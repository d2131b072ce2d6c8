/*
 * Integer bounds of a field's box on a page: top, bottom, left and right.
 */
namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IReturnRect
    {
        int Top { get; }
        int Bottom { get; }
        int Left { get; }
        int Right { get; }
    }
}

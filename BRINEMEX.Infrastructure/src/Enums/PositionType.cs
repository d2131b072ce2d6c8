/*
 * Layout positioning modes; Columns is 0 and therefore the default.
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public enum PositionType : byte
    {
        Columns = 0,
        Rows = 1,
        Absolute = 2
    }
}

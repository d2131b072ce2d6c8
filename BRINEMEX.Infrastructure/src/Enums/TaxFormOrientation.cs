/*
 * Page orientation starting at 1, so a default 0 matches no member.
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public enum TaxFormOrientation : byte
    {
        Portrait = 1,
        Landscape = 2,
    }
}

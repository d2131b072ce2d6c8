/*
 * PDF output kinds starting at 1, so a default 0 matches no member.
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public enum PdfEnum : byte
    {
        All = 1,
        Print = 2,
        Efile = 3,
    }
}

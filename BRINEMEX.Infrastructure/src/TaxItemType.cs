/*
 * One-character codes for tax item kinds, with 'X' for undefined; as const chars they can serve as
 * case labels in a switch.
 */
namespace BRINEMEX.Infrastructure
{
    /// <summary>
    /// Tax item type codes
    /// </summary>
    public static class TaxItemType
    {
        public const char Undefined = 'X';
        public const char Applicant = 'A';
        public const char Plan = 'P';
        public const char Group = 'G';
        public const char SubGroup = 'S';
        public const char Keyword = 'K';
        public const char AltJ = 'J';
    }
}

/*
 * Fixed ushort enum values in two commented groups. No two constants share a value.
 */
namespace BRINEMEX.Infrastructure.Keywords
{
    /// <summary>
    /// These are const, so their values are compiled into every referencing assembly, and changing
    /// one means rebuilding those assemblies.
    /// </summary>
    public static class ReservedEnumValue
    {
        /** ACK Codes */
        public const ushort ACK_CRA_EFILE = 8;
        public const ushort ACK_CRA_EFILE_HISTORICAL = 50;
        public const ushort ACK_CRA_T1013 = 33;
        public const ushort ACK_CRA_T1135 = 40;
        public const ushort ACK_CRA_T1135_AMENDED = 42;
        public const ushort ACK_MRQ_EFILE = 20;
        public const ushort ACK_MRQ_EFILE_HISTORICAL = 52;
        public const ushort ACK_ALB_EFILE = 23;

        /** Modifcation Codes */
        public const ushort AFR_CRA_DOWNLOADED = 43;
        public const ushort AFR_CRA_MERGED = 44;
        public const ushort AFR_MRQ_DOWNLOADED = 45;
        public const ushort AFR_MRQ_MERGED = 46;
    }
}

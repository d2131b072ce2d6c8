/*
 * Message view kinds, byte values 0 through 7 in declared order.
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public enum MessageViewType : byte
    {
        Applicants = 0,
        Toc,
        Page,
        Globals,
        DDM,
        Help,
        Results,
        Efile
    }
}

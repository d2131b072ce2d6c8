/*
 * Message payload kinds counting up from Filing 0; PlanRecord aliases Plan (2) and TaxPage aliases
 * Page (3).
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public enum MessageDataType : byte
    {
        Filing = 0,
        Applicant,
        Plan,
        PlanRecord = Plan,
        Page,
        TaxPage = Page,
        TaxData,
        Snapshot,
        Toc,
        Globals,
        DDM,
        Results,
        Efile,
    }
}

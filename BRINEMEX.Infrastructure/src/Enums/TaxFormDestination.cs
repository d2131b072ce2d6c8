/*
 * Where a tax form goes, as bytes 0–15 with no gaps. FederalCRA 0 is the default, and 2 and 8 are
 * held by members named Unused.
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public enum TaxFormDestination : byte
    {
        FederalCRA = 0,
        QuebecMRQ = 1,
        Unused_2 = 2,
        PartnersSlips = 3,
        BeneficiarySlips = 4,
        ClientCopy = 5,
        OfficeCopy = 6,
        WorkingCopy = 7,
        Unused_8 = 8, //Internal Use
        ClientLetter = 9,
        Special1 = 10,
        Special2 = 11,
        TestDebug = 12,
        OntarioMOF = 13, //Ontario forms goes into 123
        OtherJurisdictions = 14, //e.g. BC, MN, BC
        AlbertaRevenue = 15,
    }
}

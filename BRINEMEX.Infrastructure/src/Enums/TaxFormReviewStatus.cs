/*
 * Review result of a form; None 0 is the default.
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public enum TaxFormReviewStatus : byte
    {
        None = 0,
        CheckedOK = 1,
        Suspect = 2,
        Error = 3,
    }
}

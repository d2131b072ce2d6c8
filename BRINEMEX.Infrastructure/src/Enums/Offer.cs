/*
 * Offer categories: 0 means no offer, 1–7 are the listed kinds, and Dependant stands apart at 100.
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public enum Offer : byte
    {
        NoOffer = 0,
        LowIncome = 1,
        FirstTimeFiler = 2,
        Senior = 3,
        Student = 4,
        SimpleEmployment = 5,
        SimplePensioner = 6,
        FreeWeekend = 7,
        Dependant = 100        
    }
}

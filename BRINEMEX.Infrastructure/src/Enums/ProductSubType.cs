/*
 * Audience of a product; Public is 0 and therefore the default.
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public enum ProductSubType : byte {
        Public = 0,
        Employees = 1,
        Volunteers = 2
    }
}

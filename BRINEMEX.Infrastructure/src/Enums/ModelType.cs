/*
 * Model kinds, from NA 0 through Value 4 in declared order.
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public enum ModelType : byte {
        NA,
        Global,
        Toc,
        Structure,
        Value
    }
}

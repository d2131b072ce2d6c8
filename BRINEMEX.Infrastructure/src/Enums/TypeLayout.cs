/*
 * Layout node kinds, from NA 0 through INPUT 4 in declared order.
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public enum TypeLayout : byte
{
    NA,
    SECTION,
    FIELDSET,
    COMMAND,
    INPUT
}
}

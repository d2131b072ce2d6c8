/*
 * How expression parts are joined: none, AND or OR, each with an explicit byte value.
 */
namespace BRINEMEX.Infrastructure.Enums
{
    public enum ExpressionDelimiter : byte {
        NA = 0,
        AND = 1,
        OR = 2
    }
}

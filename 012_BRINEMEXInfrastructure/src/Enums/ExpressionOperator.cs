namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Comparison operators; na means none.
    /// </summary>
    public enum ExpressionOperator : byte
    {
        equals = 0,
        notequal = 1,
        greaterthan = 2,
        lessthan = 3,
        greaterthanorequalto = 4,
        lessthanorequalto = 5,
        na = 6
    }
}

namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Node kinds in a parsed expression.
    /// </summary>
    public enum ExpressionPartType : byte
    {
        Block = 0,
        Method = 1,
        Function = 2,
        Container = 3,
        Predicate = 4,
        Equality = 5,
        Object = 6,
        Value = 7,
        // Names the other parts use that this list lacked (new values).
        Collection = 8,
        Reference = 9,
    }
}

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
        // Other spellings the other parts use; each stands before or after its member so that
        // Enum.ToString() under Mono prints the member's own name.
        Collection = Container,
        Container = 3,
        Predicate = 4,
        Equality = 5,
        Object = 6,
        Reference = Object,
        Value = 7,
    }
}

namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Comparison operators; na means none.
    /// </summary>
    public enum ExpressionOperator : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        EqualThan = equals,
        equals = 0,
        IS = equals,
        ISNOT = notequal,
        notequal = 1,
        NotEqualThan = notequal,
        greaterthan = 2,
        GT = greaterthan,
        SuperiorThan = greaterthan,
        lessthan = 3,
        BellowThan = lessthan,
        LT = lessthan,
        GTE = greaterthanorequalto,
        SuperiorOrEqualThan = greaterthanorequalto,
        greaterthanorequalto = 4,
        BellowOrEqualThan = lessthanorequalto,
        LTE = lessthanorequalto,
        lessthanorequalto = 5,
        na = 6,
        // Names the other parts use that this list lacked (new values).
        EMPTY = 7,
    }
}

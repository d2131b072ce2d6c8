namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Statement kinds of the expression language; DIAG raises a diagnostic.
    /// </summary>
    public enum ExpressionMethods : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        IF = 0,
        SET = 1,
        SetValue = SET,
        DIAG = 2,
        INSERT = 3,
        Assign = INSERT,
        InsertKeyword = SETORINSERT,
        SETORINSERT = 4,
        REMOVE = 5,
        Remove = REMOVE,
    }
}

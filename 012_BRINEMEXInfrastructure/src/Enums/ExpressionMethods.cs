namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Statement kinds of the expression language; DIAG raises a diagnostic.
    /// </summary>
    public enum ExpressionMethods : byte
    {
        IF = 0,
        SET = 1,
        DIAG = 2,
        INSERT = 3,
        SETORINSERT = 4,
        REMOVE = 5,
    }
}

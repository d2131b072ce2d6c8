namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Built-in functions of the rule expression language; the NULL variants are separate codes
    /// from their plain forms.
    /// </summary>
    public enum ExpressionFunctions : byte
    {
        NA = 0,
        SUM = 1,
        SUBTRACT = 2,
        APPEND = 3,
        REMOVE = 4,
        COUNT = 5,
        EXISTS = 6,
        HASVALUE = 7,
        HASENUM = 8,
        SWITCH = 9,
        COMPARE = 10,
        AGE = 11,
        OCCURANCES = 12,
        NOT = 13,
        GET = 14,
        INVERT = 15,
        ISNEGATIVE = 16,
        ISPOSITIVE = 17,
        SUMNULL = 18,
        SUBTRACTNULL = 19,
        INVERTNULL = 20,
        ANY = 21,
    }
}

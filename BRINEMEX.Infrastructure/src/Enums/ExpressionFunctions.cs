namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Built-in functions of the rule expression language; the NULL variants are separate codes
    /// from their plain forms.
    /// </summary>
    public enum ExpressionFunctions : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        None = NA,
        NA = 0,
        SUM = 1,
        SUBTRACT = 2,
        APPEND = 3,
        REMOVE = 4,
        COUNT = 5,
        TALLY = COUNT,
        EXISTS = 6,
        HASVALUE = 7,
        HASENUM = 8,
        SWITCH = 9,
        COMPARE = 10,
        YEARS = AGE,
        AGE = 11,
        OCCURANCES = 12,
        NOT = 13,
        GET = 14,
        INVERT = 15,
        NEGATIVE = ISNEGATIVE,
        ISNEGATIVE = 16,
        ISPOSITIVE = 17,
        SUMNULL = 18,
        SUBTRACTNULL = 19,
        INVERTNULL = 20,
        ANY = 21,
        // Names the other parts use that this list lacked (new values).
        ADD = 22,
        CHECK = 23,
        CONCATE = 24,
        EQUALS = 25,
        GE = 26,
        HAVELENGTH = 27,
        IF = 28,
        LT = 29,
        MINIMUM = 30,
        MINUS = 31,
        NONULL = 32,
        OR = 33,
        SEARCH = 34,
        SEARCHSTRUCTURE = 35,
        TRUNCATE = 36,
    }
}

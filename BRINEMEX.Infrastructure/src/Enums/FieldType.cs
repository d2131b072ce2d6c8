namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Aliases share codes: UShort=Enum, Int=Integer, Double=Float, Decimal=Currency, so names of
    /// equal value are indistinguishable.
    /// </summary>
    public enum FieldType : byte
    {
        NA = 0,

        // Special Types
        Boolean = 1,
        Date = 2,
        Currency = 3,
        Float = 4,
        Integer = 5,
        Enum = 6,
        String = 7,

        Byte = 101,
        SByte = 102,
        Short = 103,

        UShort = 6,
        Int = 5,
        UInt = 104,
        Long = 105,
        ULong = 106,

        Double = 4,
        Decimal = 3,
        Char = 107,
        Object = 108,
        Array = 200,
        // Names the other parts use that this list lacked (new values).
        Table = 201,
        Table10 = 202,
    }
}

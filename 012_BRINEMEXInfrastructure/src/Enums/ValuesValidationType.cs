namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Matches FieldType up to 7 and from 101 on, without its aliases.
    /// </summary>
    public enum ValType : byte
    {
        NA,
        Boolean,
        Date,
        Currency,
        Float,
        Integer,
        Enum,
        String,

        Byte = 101,
        SByte = 102,
        Short = 103,
        UInt = 104,
        Long = 105,
        ULong = 106,
        Char = 107,
        Object = 108,
        Array = 200,
    }

    /// <summary>
    /// Validation kind; Default is 0, used with ValType to pick a default descriptor.
    /// </summary>
    public enum ValueValidationType : byte
    {
        Default = 0,
        Min = 1,
        Max = 2,
        Regex = 3,
        Mask = 4,
        Required = 5,
        MinSum = 6,
        MaxSum = 7,
        Other = 8,
        Repeat = 9,
        MinRequired = 10,
        MaxRequired = 11,
        OptionRequired = 12,
        OptionLimited = 13,
        OptionAllLimited = 14,
        OptionRemove = 15,
        ValueRemove = 16,
        Mod = 17,
        CoreSet = 18,
        Key = 19,
        Persistence = 20,
        Global = 21,
        Rule = 22,
        Descriptor = 23,
        StoreNegative = 24,
        Except = 25,
        MinLimit = 26,
        MaxLimit = 27,
    }
}

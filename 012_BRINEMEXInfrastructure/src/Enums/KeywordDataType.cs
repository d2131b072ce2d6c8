namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Data types of keywords; values 13 and 14 are not defined.
    /// </summary>
    public enum KeywordDataType
    {
        Unknown = 0,
        Alphanumerical = 1,
        Enum = 2,
        MarchingYear = 3,
        Currency = 4,
        FloatingPoint = 5,
        Percent = 6,
        Integer = 7,
        NumericString = 8,
        Date = 9,
        Sin = 10,
        PostCode = 11,
        Word = 12,
        Paragraph = 15,
        LargeCurrency = 16,
        DateDescription = 17,
        Telephone = 18,
        DateDM = 19,
        DateMY = 20
    }
}

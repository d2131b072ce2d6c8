namespace FennoLix.Tableaux.T3
{
    /// <summary>
    /// Column positions of Table 3, in the order of S03.colnames.
    /// </summary>
    public enum TAB03_COLUMN
    {
        NUMBER,
        DATE,
        DESCRIPTION,
        TYPE,
        FACE_VALUE,
        ACB,
        PROCEED,
        EFFECTIVE_DATE,
        DAYS_HELD,
        LEAP_YEAR,
        INTEREST,
        GAINS,
    }
}

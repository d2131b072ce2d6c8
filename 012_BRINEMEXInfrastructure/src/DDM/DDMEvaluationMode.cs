namespace BRINEMEX.Infrastructure.DDM
{
    /// <summary>
    /// DDM evaluation mode
    /// </summary>
    public enum DDMEvaluationMode : byte
    {
        /// <summary>
        /// Numbers follow the processing order from Setup through Saving. Comparisons such as "at
        /// or past PostCalc" depend on this order.
        /// </summary>
        Off = 0,
        Setup = 1,
        Loading = 2,
        OnField = 3,
        OnPage = 4,
        DataEntry = 5,
        PreCalc = 6,
        Calc = 7,
        PostCalc = 8,
        PreFiling = 9,
        Filing = 10,
        PostFiling = 11,
        Saving = 12,
    }
}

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
        None = Off,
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
        // Names the other parts use that this list lacked (new values), in 005's order: the
        // modes from EvalDone to Final give complete results; those up to Relevance run the
        // structure-item diagnostics; each mode comes after the modes it builds on.
        EvalDone = 13,
        Applicant = 14,
        AllApplicants = 15,
        Relevance = 16,
        ApplicantFiling = 17,
        CalcAllErrors = 18,
        FilingSummary = 19,
        ApplicantInterview = 20,
        ApplicantTaxReturn = 21,
        ApplicantFilingResults = 22,
        SingleCalculate = 23,
        PreCommit = 24,
        Final = 25,
    }
}

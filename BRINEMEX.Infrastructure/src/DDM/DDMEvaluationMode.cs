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
        // structure-item diagnostics; each mode comes after the modes it builds on, and the
        // one-applicant modes come before the all-applicant ones, so that a cached result of a
        // higher mode always covers a lower one.
        EvalDone = 13,
        Applicant = 14,
        ApplicantInterview = 15,
        ApplicantTaxReturn = 16,
        AllApplicants = 17,
        Relevance = 18,
        ApplicantFiling = 19,
        CalcAllErrors = 20,
        FilingSummary = 21,
        ApplicantFilingResults = 22,
        SingleCalculate = 23,
        PreCommit = 24,
        Final = 25,
    }
}

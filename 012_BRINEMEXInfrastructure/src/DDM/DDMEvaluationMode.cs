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
        // Names the other parts use that this list lacked (new values).
        Relevance = 13,
        Applicant = 14,
        AllApplicants = 15,
        ApplicantInterview = 16,
        ApplicantFiling = 17,
        ApplicantTaxReturn = 18,
        ApplicantFilingResults = 19,
        FilingSummary = 20,
        SingleCalculate = 21,
        CalcAllErrors = 22,
        PreCommit = 23,
        EvalDone = 24,
        Final = 25,
    }
}

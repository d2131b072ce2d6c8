namespace BRINEMEX.DDM.Evaluation.Functions.String
{
    /// <summary>
    /// Error Codes for the ValidRule function.
    /// </summary>
    public enum ValidRuleErrorCode : sbyte
    {
        // Catch default value
        Unspecified = -128,
        /// <summary>
        /// Negative values are failures, zero is success, and positive values mean the rule could
        /// not be checked.
        /// </summary>
        RuleSpecificIssue3 = -6,
        RuleSpecificIssue2 = -5,
        RuleSpecificIssue1 = -4,
        WrongFormat = -3,
        WrongLength = -2,
        CheckDigitFailed = -1,
        Success = 0,
        RuleNotImplemented = 1,
    }
}

/*
 * Defines the catalog of known error kinds as shared ExceptionCode instances, each built from a
 * numeric code, a name and a severity. KnownException copies these three values and uses the name
 * to form resource keys such as "Client." plus the name. So the name string, not the field
 * identifier, decides which message text is found. Fields are grouped under three-digit heading
 * comments. The heading is not always the first three digits of the code, as 50110 under 500
 * shows, and codes within a group are not in numeric order.
 */
namespace BRINEMEX.Infrastructure
{
    /// <summary>
    /// A static class with public static fields, so every caller shares the same instance for each
    /// kind; the instances are created when the class is first used.
    /// </summary>
    public static class ExceptionCodes
    {
        #region - Known Exceptions: Code, Name -

        // 403
        public static ExceptionCode AccessDenied                         = new ExceptionCode(40300, "AccessDenied", 5);

        // 404
        public static ExceptionCode ClientNotFound                       = new ExceptionCode(40401, "ClientNotFound", 5);
        /// <summary>
        /// Each Name repeats its field identifier exactly; keep them in step when renaming, or the
        /// resource lookups in KnownException will use different keys.
        /// </summary>
        public static ExceptionCode FilingNotFound                       = new ExceptionCode(40410, "FilingNotFound", 5);
        public static ExceptionCode LookupKeyFailed                      = new ExceptionCode(40413, "LookupKeyFailed", 5);
        public static ExceptionCode SessionNotFound                      = new ExceptionCode(40414, "SessionNotFound", 5);
        public static ExceptionCode InvalidApplicantNotFound             = new ExceptionCode(40450, "InvalidApplicantNotFound", 5);
        public static ExceptionCode InvalidPlanNotFound                  = new ExceptionCode(40451, "InvalidPlanNotFound", 5);

        // 500
        public static ExceptionCode CantCalc                             = new ExceptionCode(50010, "CantCalc", 5);
        public static ExceptionCode CantFile                             = new ExceptionCode(50011, "CantFile", 5);
        /// <summary>
        /// The three Consistency_ entries are the only ones with severity 200; all others use 5.
        /// </summary>
        public static ExceptionCode Consistency_ClientFiling             = new ExceptionCode(50110, "Consistency_ClientFiling", 200);
        public static ExceptionCode Consistency_ThreadCleared            = new ExceptionCode(50111, "Consistency_ThreadCleared", 200);
        public static ExceptionCode Consistency_ThreadCollision          = new ExceptionCode(50112, "Consistency_ThreadCollision", 200);
        public static ExceptionCode DataConversionError                  = new ExceptionCode(50114, "DataConversionError", 5);
        public static ExceptionCode DataError                            = new ExceptionCode(50115, "DataError", 5);
        public static ExceptionCode DataLookupError                      = new ExceptionCode(50116, "DataLookupError", 5);
        /// <summary>
        /// Fail holds 50000, the lowest code in its group, even though it is listed after codes
        /// above it.
        /// </summary>
        public static ExceptionCode Fail                                 = new ExceptionCode(50000, "Fail", 5);
        public static ExceptionCode FailedToRemoveApplicant              = new ExceptionCode(50210, "FailedToRemoveApplicant", 5);
        public static ExceptionCode FailedToRemovePlan                   = new ExceptionCode(50211, "FailedToRemovePlan", 5);
        public static ExceptionCode FileAlreadyLoaded                    = new ExceptionCode(50212, "FileAlreadyLoaded", 5);
        public static ExceptionCode ImportApplicantExists                = new ExceptionCode(50310, "ImportApplicantExists", 5);
        public static ExceptionCode ImportFilingExists                   = new ExceptionCode(50311, "ImportFilingExists", 5);
        public static ExceptionCode ImportPlanExists                     = new ExceptionCode(50312, "ImportPlanExists", 5);
        public static ExceptionCode InvalidDate                          = new ExceptionCode(50410, "InvalidDate", 5);
        public static ExceptionCode InvalidName                          = new ExceptionCode(50411, "InvalidName", 5);
        public static ExceptionCode InvalidSIN                           = new ExceptionCode(50412, "InvalidSIN", 5);
        public static ExceptionCode RequestApplicant                     = new ExceptionCode(50413, "RequestApplicant", 5);
        public static ExceptionCode PageNotInToc                         = new ExceptionCode(50413, "PageNotInToc", 5);
        public static ExceptionCode PlanExists                           = new ExceptionCode(50415, "PlanExists", 5);
        public static ExceptionCode ReassembleXmlError                   = new ExceptionCode(50510, "ReassembleXmlError", 5);
        public static ExceptionCode RepeatPageKeywordError               = new ExceptionCode(50511, "RepeatPageKeywordError", 5);
        public static ExceptionCode TocBuildError                        = new ExceptionCode(50512, "TocBuildError", 5);
        public static ExceptionCode EFileSettingIncomplete               = new ExceptionCode(50513, "EFileSettingIncomplete", 5);
        /// <summary>
        /// The 5005x codes come at the end of the 500 group even though they are lower than most of
        /// it, so look codes up by value rather than by position.
        /// </summary>
        public static ExceptionCode InvalidExceededDependants            = new ExceptionCode(50051, "InvalidExceededDependants", 5);
        public static ExceptionCode InvalidCannotAddSpouseNetIncomeOnly  = new ExceptionCode(50052, "InvalidCannotAddSpouseNetIncomeOnly", 5);
        public static ExceptionCode InvalidCannotAddSpouseNotMarried     = new ExceptionCode(50053, "InvalidCannotAddSpouseNotMarried", 5);
        public static ExceptionCode AddApplicantFailed                   = new ExceptionCode(50054, "AddApplicantFailed", 5);
        public static ExceptionCode DeleteApplicantFailed                = new ExceptionCode(50055, "DeleteApplicantFailed", 5);
        public static ExceptionCode CannotAddPage                        = new ExceptionCode(50056, "CannotAddPage", 5);

        // 502
        public static ExceptionCode ApplicantExists                      = new ExceptionCode(50021, "ApplicantExists", 5);
        /// <summary>
        /// Like the group above, these codes start with 500, not the heading's 502; nothing here
        /// derives codes from headings, so the headings are only labels.
        /// </summary>
        public static ExceptionCode ApplicantPlansExceeded               = new ExceptionCode(50022, "ApplicantPlansExceeded", 5);

        // 600
        public static ExceptionCode ActivationBadKey                     = new ExceptionCode(60010, "ActivationBadKey", 5);
        /// <summary>
        /// Codes run consecutively from 60010 through 60015 in the order listed.
        /// </summary>
        public static ExceptionCode ActivationDemoKey                    = new ExceptionCode(60011, "ActivationDemoKey", 5);
        public static ExceptionCode NetFileExceeded                      = new ExceptionCode(60012, "NetFileExceeded", 5);
        /// <summary>
        /// SubscriptionCheackFailure uses this spelling in both the field and the name; changing
        /// the name string changes the resource key that KnownException asks for.
        /// </summary>
        public static ExceptionCode SubscriptionCheackFailure            = new ExceptionCode(60013, "SubscriptionCheackFailure", 5);
        public static ExceptionCode Subscriptions_NotAvailable           = new ExceptionCode(60014, "Subscriptions_NotAvailable", 5);
        public static ExceptionCode Subscriptions_UserMismatch           = new ExceptionCode(60015, "Subscriptions_UserMismatch", 5);

        #endregion
    }
}

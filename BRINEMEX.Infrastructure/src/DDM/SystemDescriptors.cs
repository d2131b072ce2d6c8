using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.DDM
{
    /// <summary>
    /// Descriptor identifiers
    /// </summary>
    public static class SystemDescriptors
    {
        /// <summary>
        /// Заглушка (Catastrophic-Failure) 
        /// </summary>
        public const string CATASTROPHIC_FAILURE = "DS001";

        /// <summary>
        /// Descriptor not found
        /// </summary>
        public const string DESCRIPTOR_NOT_FOUND = "DS002";

        /// <summary>
        /// Incomplete Identification
        /// </summary>
        public const string INCOMPLETE_IDENTIFICATION = "DS004";

#region DDM Rule Validations Descriptors

        /// <summary>
        /// L01
        /// </summary>
        public const string EVERYTHING_IS_AWESOME = "DA001";

        /// <summary>
        /// Max Date violated
        /// </summary>
        public const string FAILED_RULE_MAX_DATE = "DW006";

        /// <summary>
        /// Min Date violated
        /// </summary>
        public const string FAILED_RULE_MIN_DATE = "DW005";

        /// <summary>
        /// Date is wrong
        /// </summary>
        public const string FAILED_INCORRECT_DATE = "DE005";

        /// <summary>
        /// L02
        /// </summary>
        public const string FAILED_RULE_MAX_LENGTH = "DF003";

        /// <summary>
        ///  Maximum Length,
        /// </summary>
        public const string FAILED_RULE_MAX_LENGTH_RECOMMENDED = "DW008";

        /// <summary>
        /// L03
        /// </summary>
        public const string FAILED_RULE_MIN_LENGTH = "DF002";

        /// <summary>
        /// L04
        /// </summary>
        public const string FAILED_RULE_MAX_VALUE = "DW003";

        /// <summary>
        /// L05
        /// </summary>
        public const string FAILED_RULE_MIN_VALUE = "DW002";

        /// <summary>
        /// L06
        /// </summary>
        public const string FAILED_RULE_MAX_SUM = "DW004";

        /// <summary>
        /// L07
        /// </summary>
        public const string FAILED_RULE_MIN_SUM = "DW009";

        /// <summary>
        /// L08
        /// </summary>
        public const string FAILED_RULE_MIN_REQUIRED = "DM008";

        /// <summary>
        /// L09
        /// </summary>
        public const string FAILED_RULE_MAX_REQUIRED = "DM009";

        /// <summary>
        /// L10
        /// </summary>
        public const string FAILED_RULE_REGEX = "DF004";

        /// <summary>
        /// L11
        /// </summary>
        public const string FAILED_RULE_RECOMMENDED = "DW001";

        /// <summary>
        /// L12
        /// </summary>
        public const string FAILED_RULE_REQUIRED = "DM001";

        /// <summary>
        /// L13
        /// </summary>
        public const string FAILED_RULE_REQUIREDFIELDS = "DM002";

        /// <summary>
        /// L14
        /// </summary>
        public const string FAILED_RULE_SIN = "FAILED_RULE_SIN";

        /// <summary>
        /// L15
        /// </summary>
        public const string FAILED_RULE_SIN_ALL0S = "FAILED_RULE_SIN_ALL0S";

        /// <summary>
        /// L16
        /// </summary>
        public const string FAILED_RULE_TEXTEMAIL = "DF006";

        /// <summary>
        /// L17
        /// </summary>
        public const string FAILED_RULE_TEXTPOSTAL = "DF007";

        /// <summary>
        /// L18
        /// </summary>
        public const string FAILED_RULE_TEXTURL = "DF008";

        /// <summary>
        /// L19
        /// </summary>
        public const string FAILED_RULE_TEXTPATH = "DF009";

        /// <summary>
        /// L36
        /// </summary>
        public const string FAILED_RULE_TEXTPHONE = "DF010";

#endregion

        /// <summary>
        /// General status and filing-outcome descriptors, outside the rule-validation set.
        /// </summary>
        public const string WELCOME_MESSAGE = "DI001";

        public const string FAILED_CORE_REQUIREMENTS = "DM005";

        public const string SOME_CORE_REQUIREMENTS = "DI002";

        public const string FAILED_ALTJ_MISSING_FED = "DM006";

        public const string TAX_CALC_FAILED = "DI005";

        public const string CALC_BUT_FILING_ERRORS = "DI004";

        public const string CALC_SUCCESSFUL = "DI003";

        public const string CALC_BUT_WARNINGS = "DI006";

        public const string CALC_BUT_PRE_FILING_ERRORS = "DI007";

        public const string ENUM_EMPTY_OTHER = "DM004"; // Enum Other is Empty

        public const string ENUM_OPTION_LIMITED = "DM007"; // L30: Enum Option Limited by @EnumCounter

        public const string NOT_THIS_VALUE = "DM010";

        public const string WILL_PRINT_RETURN = "DS016";  // Processing complete! Will print return.
        public const string NOT_ALL_EFILED = "DS017";     // One or more of the returns was not E-filed.
        public const string ALL_FILED = "DS018";          // Processing complete! All filings were successful.
        public const string RETURN_PRINTED = "DS019";     // Your return has been printed.
        public const string RETURN_EFILED = "DS020";      // Your return has been e-filed.
        public const string NOT_ALL_FILED = "DS021";      // Processing the return failed.
        public const string REFILE_MODE = "DS022";        // Processing complete! This return was re-filed using the previous year's forms.
        public const string WILL_PRINT_REFILE = "DS023";  // Processing complete! Will print this return again.

        public const string CALC_TEST_MODE = "DSCTM"; //this calculation was done in TestResult for The NetFile Interop Help Area

        public const string SET_GLOBAL = "DSGLB"; //Sets a global value


        #region Tags
        public const string TAG_SYSTEM = "system";
        public const string TAG_NULL = "null";
        #endregion

        /// <summary>
        /// Kind-independent rules are settled first, so Required or CoreSet get the same descriptor
        /// for every ValType. Returns null when no descriptor applies to the combination, for
        /// example Min on a Boolean.
        /// </summary>
        public static string GetDefaultDescriptor(ValType valType, ValueValidationType validationType)
        {
            switch (validationType)
            {
                case ValueValidationType.CoreSet:
                    return FAILED_CORE_REQUIREMENTS;
                case ValueValidationType.Required:
                    return FAILED_RULE_REQUIRED;
                case ValueValidationType.MinRequired:
                    return FAILED_RULE_MIN_REQUIRED;
                case ValueValidationType.MaxRequired:
                    return FAILED_RULE_MAX_REQUIRED;
                case ValueValidationType.Except:
                    return NOT_THIS_VALUE;
            }

            switch (valType)
            {
                // Numeric kinds share the value and sum descriptors. Sums are only mapped for
                // these kinds.
                case ValType.Currency:
                case ValType.Float:
                case ValType.Integer:
                    switch (validationType)
                    {
                        case ValueValidationType.Min:
                            return FAILED_RULE_MIN_VALUE;
                        case ValueValidationType.Max:
                            return FAILED_RULE_MAX_VALUE;
                        case ValueValidationType.MinSum:
                            return FAILED_RULE_MIN_SUM;
                        case ValueValidationType.MaxSum:
                            return FAILED_RULE_MAX_SUM;
                    }
                    break;
                case ValType.Date:
                    switch (validationType)
                    {
                        case ValueValidationType.Min:
                            return FAILED_RULE_MIN_DATE;
                        case ValueValidationType.Max:
                            return FAILED_RULE_MAX_DATE;
                    }
                    break;
                case ValType.Enum:
                    switch (validationType)
                    {
                        case ValueValidationType.Other:
                            return ENUM_EMPTY_OTHER;
                        case ValueValidationType.MinLimit:
                        case ValueValidationType.MaxLimit:
                            return ENUM_OPTION_LIMITED;
                    }
                    break;
                case ValType.String:
                    switch (validationType)
                    {
                        case ValueValidationType.Min:
                            return FAILED_RULE_MIN_LENGTH;
                        case ValueValidationType.Max:
                            return FAILED_RULE_MAX_LENGTH;
                        // Regex, Mod and Rule failures on strings all report the regex descriptor.
                        case ValueValidationType.Regex:
                        case ValueValidationType.Mod:
                        case ValueValidationType.Rule:
                            return FAILED_RULE_REGEX;
                    }
                    break;
            }

            return null;
        }

        /// <summary>
        /// Only the specialised text inputs have a descriptor. Any other InputType throws
        /// NotImplementedException rather than returning null.
        /// </summary>
        public static string GetStringDefaultDescriptor(InputType type)
        {
            switch (type)
            {
                case InputType.TextEmail:
                    return FAILED_RULE_TEXTEMAIL;

                case InputType.TextPath:
                    return FAILED_RULE_TEXTPATH;

                case InputType.TextPhone:
                    return FAILED_RULE_TEXTPHONE;

                case InputType.TextPostal:
                    return FAILED_RULE_TEXTPOSTAL;

                case InputType.TextSin:
                    return FAILED_RULE_SIN;

                case InputType.TextUrl:
                    return FAILED_RULE_TEXTURL;
            }

            throw new System.NotImplementedException();
        }

    }
}

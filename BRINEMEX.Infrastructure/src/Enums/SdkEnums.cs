namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Registration state; NotRegistered is -1, so registered values start at 0.
    /// </summary>
    public enum ReturnRegStatus
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        NotRegistered = -1,
        FreeRegistered = RegisteredFree,
        RegisteredFree = 0,
        PaidRegistered = RegisteredPaid,
        RegisteredPaid = 1,
        // Names the other parts use that this list lacked (new values).
        ID = 2,
        NotChecked = 3,
    }

    /// <summary>
    /// Negative codes are key check errors, 0 is success, positive codes are other errors.
    /// </summary>
    public enum BrinemexErrorCodes
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        UF_PRODUCT_MISMATCH = -10,  // used as error return for unicheck, product does not match to the key.
        /// <summary>
        /// The comment on this code repeats the one for the licence count error.
        /// </summary>
        UF_YEAR_MISMATCH = -9,  // used as error return for unicheck, maximum users exceeded for given key.
        UF_CALL_INIT = -8,  // used as error return for unicheck, you have to call initialization first.
        UF_LIC_EXCEEDED = -7,   // used as error return for unicheck, maximum users exceeded for given key.
        KeysUserLimitExceded = UF_LIC_EXCEEDED,
        UF_ALREADY_RECORDED = -6,   //used as error return for unicheck, you trying to record the applicant once again.
        KeysDuplicateKey = UF_ALREADY_RECORDED,
        UF_BAD_DATA = -5,   // used as error return for unicheck, different parts of the key is not consistent.
        KeysBadFile = UF_BAD_DATA,
        UF_NO_KEY = -4,        // used as error return for unicheck, key is not presented.
        KeysBadKey = UF_NO_KEY,
        UF_BAD_CHAR = -3,       // used as error return for unicheck, one or more chars are illegal.
        UF_BAD_CHECKDIG = -2,    // used as error return for unicheck, key does not pass checkdigits verification.
        UF_BAD_LENGTH = -1,        //used as error return for unicheck, length of the key is incorrect.
        KeysOK = UF_OK,
        OK = UF_OK,
        UF_OK = 0,
        Success = UF_OK,


        /// <summary>
        /// Positive codes start over at 1 and do not overlap the negative ones.
        /// </summary>
        errAddPage      =              1,
        errReassemleXml =              2,
        errInitTocData  =              3,
        errCorpId       =              4,
        IncorrectPassword = errBadPassword,
        errBadPassword  =              5,
        FilingHasOldPassword = errOldPassword,
        errOldPassword  =              6,
        // Names the other parts use that this list lacked (new values).
        FilingIsEmpty = 7,
        KeysEndOfKeyArray = 8,
        ParameterError = 9,
        UnknownError = 10,
    }
}

namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Not to be confused with Enums.LayoutFieldCode, its latest replacement
    /// </summary>
    public enum FormFieldCode : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        // [NonSerialized] keeps those out of the DataContract XML of the return data, which
        // writes the first member declared for a value.
        //CAL

        Unknown         = 0,    //not defined  
        no_code = Unknown,
        /// <summary>
        /// Codes 1-11 describe value storage and alignment in a form box; 12-14 are tokens replaced
        /// at print time.
        /// </summary>
        DollarCode      = 1,    //dollar value, stored as rounded cent value
        [System.NonSerialized] money = CentsCode,
        CentsCode       = 2,    //triple split, decimal cents value, two left, two right
        CentsKeyCode    = 3,    //numeric string boxes, no zoning
        StringLCode     = 4,    //left aligned string
        short_text = StringLCode,
        StringCCode     = 5,    //center aligned string
        StringRCode     = 6,    //right aligned string
        /// <summary>
        /// Holds either a checkmark or nothing, no other value.
        /// </summary>
        TickCode        = 7,    //checkmark or nothing
        check = TickCode,
        IntegerCode     = 8,    //integer value
        number = IntegerCode,
        DateCode        = 9,    //triple split date triple number string value
        date = DateCode,
        /// <summary>
        /// Same storage as DollarCode, printed without separators.
        /// </summary>
        DollarNoSepsCode = 10,    //dollar value, stored as rounded cent value
        /// <summary>
        /// Same storage as CentsCode, printed without separators.
        /// </summary>
        CentsNoSepsCode  = 11,    //triple split, decimal cents value, two left, two right
        PageNumberToken  = 12,
        LaserFlagToken   = 13,
        YearToken        = 14,
        // Names the other parts use that this list lacked (new values).
        ein = 15,
        email_address = 16,
        long_text_1000 = 17,
        long_text_200 = 18,
        long_text_4000 = 19,
        percent = 20,
        pull_down_list = 21,
        radio = 22,
        ssn = 23,
    }
}

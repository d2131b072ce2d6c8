namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Not to be confused with Enums.LayoutFieldCode, its latest replacement
    /// </summary>
    public enum FormFieldCode : byte
    {
        //CAL

        Unknown         = 0,    //not defined  
        /// <summary>
        /// Codes 1-11 describe value storage and alignment in a form box; 12-14 are tokens replaced
        /// at print time.
        /// </summary>
        DollarCode      = 1,    //dollar value, stored as rounded cent value
        CentsCode       = 2,    //triple split, decimal cents value, two left, two right
        CentsKeyCode    = 3,    //numeric string boxes, no zoning
        StringLCode     = 4,    //left aligned string
        StringCCode     = 5,    //center aligned string
        StringRCode     = 6,    //right aligned string
        /// <summary>
        /// Holds either a checkmark or nothing, no other value.
        /// </summary>
        TickCode        = 7,    //checkmark or nothing
        IntegerCode     = 8,    //integer value
        DateCode        = 9,    //triple split date triple number string value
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
    }
}

namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Return type; starts at 1.
    /// </summary>
    public enum TaxTypeEnum : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        Personal = T1,
        IndTax = T1,
        T1 = 1,
        Individual = T1,
        Business = T2,
        CorpTax = T2,
        T2 = 2,
        Corporation = T2,
        CorporationTax = T2,
        T3,
        T5013,
        // Names the other parts use that this list lacked (new values).
        AB = 5,
        CA = 6,
        CD_Multiple = 7,
        Donations = 8,
        ECTIN = 9,
        Estimation = 10,
        FED = 11,
        GST = 12,
        Gst = GST,
        NETFILE = 13,
        SelfAssessed = 14,
        Tax = 15,
        TaxReturn = 16,
        TaxTips = 17,
        US = 18,
        Vat = 19,
    }
}

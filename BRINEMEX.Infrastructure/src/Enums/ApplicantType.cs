namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Starts at 1, so a zero value is no applicant type.
    /// </summary>
    public enum ApplicantType : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        PrimaryTaxpayer = Head, SecondaryTaxpayer = Spouse, Employee = Dependant,
        Head = 1, Spouse, Dependant,
        IND2 = Dependant,
    }
}

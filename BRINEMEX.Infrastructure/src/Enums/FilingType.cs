namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Filing route; starts at 1.
    /// </summary>
    public enum FilingType : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        EFILE = Efile,
        EFile = Efile,
        Efile = 1,
        NETFILE = Netfile,
        Netfile = 2,
        NetFile = Netfile,
        ClicRevenu = 3,
        ClicSecur = 4,
        WAC = 5,
        CRAInfoService = 6,
        // Names the other parts use that this list lacked (new values).
        CRATransmitRq = 7,
        EOL = 8,
        SNG = 9,
    }
}

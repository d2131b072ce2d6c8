namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Filing route; starts at 1.
    /// </summary>
    public enum FilingType : byte
    {
        Efile = 1,
        Netfile = 2,
        ClicRevenu = 3,
        ClicSecur = 4,
        WAC = 5,
        CRAInfoService = 6,
    }
}

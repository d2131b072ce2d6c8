namespace BRINEMEX.Infrastructure.Enums
{
    public enum ResourceType : byte
    {
        @string = 1,
        xml,
        json,
        base64,
    }
}

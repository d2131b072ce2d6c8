namespace BRINEMEX.Infrastructure.Enums
{
    public enum ResourceType : byte
    {
        @string = 1,
        xml,
        Xml = xml,
        json,
        base64,
        // Names the other parts use that this list lacked (new values).
        File = 6,
        XmlWord = 7,
        // Another name of File.
        Beacon = File,
    }
}

namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Library a component comes from; Default is 0.
    /// </summary>
    public enum LibrarySourceEnum : byte
    {
        Default = 0,

        WIGL = 1,
        XIGL = 2,
        VR = 3,
        NX = 4,
    }
}

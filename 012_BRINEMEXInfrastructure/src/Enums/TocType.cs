namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Kind of table-of-contents node.
    /// </summary>
    public enum TocType : byte {
        Root = 0,
        Gate = 1,
        Set = 2,
        Page = 3,
        Sub = 4,
        Link = 5,
    }
}

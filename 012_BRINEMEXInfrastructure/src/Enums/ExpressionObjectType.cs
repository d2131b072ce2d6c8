namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Where an expression object is looked up.
    /// </summary>
    public enum ExpressionObjectType : byte
    {
        Root = 0,
        Global = 1,
        Keyword = 2,
        Toc = 3,
    }
}

namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Node a relative expression path starts from.
    /// </summary>
    public enum ExpressionStart : byte
    {
        Self = 0,
        Root = 1,
        Parent = 2,
        GrandParent = 3,
    }
}

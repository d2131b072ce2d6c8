namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Node a relative expression path starts from.
    /// </summary>
    public enum ExpressionStart : byte
    {
        Self = 0,
        Current = Self,
        Root = 1,
        Absolute = Root,
        Parent = 2,
        Above = Parent,
        GrandParent = 3,
        AboveAbove = GrandParent,
        // Names the other parts use that this list lacked (new values).
        Backward = 4,
        Container = 5,
        None = 6,
        OnForm = 7,
        Relative = 8,
        Type = 9,
    }
}

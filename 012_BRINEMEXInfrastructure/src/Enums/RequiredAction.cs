namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Follow-up the caller must perform.
    /// </summary>
    public enum RequiredAction : byte
    {
        ShowEfileDialog = 0,
        PromptForSave,
    }
}

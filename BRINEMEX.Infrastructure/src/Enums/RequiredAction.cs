namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Follow-up the caller must perform.
    /// </summary>
    public enum RequiredAction : byte
    {
        ShowEfileDialog = 0,
        PromptForSave,
        // Names the other parts use that this list lacked (new values).
        ShowRedirect = 2,
    }
}

namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Layout region kind.
    /// </summary>
    public enum LayoutType : byte
	{
		// Other spellings alias a member's value. Some stand before their member, so that
		// Enum.ToString() under Mono still prints the member's own name.
		section = Section,
		Section = 0,
		content = Content,
		Content = 1,
		fieldset = Fieldset,
		Fieldset = 2,
		Aside,
		// Names the other parts use that this list lacked (new values).
		Row = 4,
    }
}

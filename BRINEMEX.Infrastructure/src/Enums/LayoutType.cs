namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Layout region kind.
    /// </summary>
    public enum LayoutType : byte
	{
		// Other spellings alias a member's value. Some stand before their member, so that
		// Enum.ToString() under Mono still prints the member's own name; [NonSerialized] keeps
		// those out of the DataContract XML of the portable files, which writes the first member
		// declared for a value.
		[System.NonSerialized] section = Section,
		Section = 0,
		Content = 1,
		content = Content,
		Fieldset = 2,
		fieldset = Fieldset,
		Aside,
		Row = Section,
    }
}

namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Layout region kind.
    /// </summary>
    public enum LayoutType : byte
	{
		Section,
		Content,
		Fieldset,
		Aside
    }
}

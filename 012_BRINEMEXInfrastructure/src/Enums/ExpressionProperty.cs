namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Properties an expression can read or set; numbers are fixed codes, keep them stable.
    /// </summary>
    public enum ExpressionProperty : byte
	{
		NA = 0,
		IsVisible = 1,
		ID = 2,
		Page = 3,
		Label = 4,
		Tooltip = 5,
		TxtLabel = 6,
		Watermark = 7,
		TxtTitle = 8,
		TxtHeader = 9,
		TxtFooter = 10,
		IsRelevant = 11,
		IsRemoved = 12,
		MaxOccurs = 13,
		Occurances = 14,
		Mandatory = 15,
		Value = 16,
		Data = 17,
		Regex = 18,
		Mask = 19,
		Min = 20,
		Max = 21,
		IsEnabled = 22,
        IsRequired = 23,
        IsOverride = 24,
        Notify = 25,
        Triggered = 26,
        Default = 27,
        Required = 28,
    }
}

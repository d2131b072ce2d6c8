namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Enumerate the tax system jurisdictions as numeric constants.  Add jurisdictions in ISO-3166 code order.
    /// </summary>
public enum TaxJurisdiction : byte
{
	// Other spellings alias a member's value. Some stand before their member, so that
	// Enum.ToString() under Mono still prints the member's own name.
	// [NonSerialized] keeps those out of the DataContract XML of the return data, which
	// writes the first member declared for a value.
	/// <summary>
	/// Provinces 101-113 follow ISO-3166 order; add new ones in that order.
	/// </summary>
	AB = 101,
	BC = 102,
	MB = 103,
	NB = 104,
	[System.NonSerialized] NF = NL,
	NL = 105,
	NT = 106,
	NS = 107,
	NU = 108,
	ON = 109,
	PE = 110,
	[System.NonSerialized] MRQ = QC,
	QC = 111,
	PQ = QC,
	Quebec = QC,
	SK = 112,
	YT = 113,
	DR = 114,
	/// <summary>
	/// RC, ROC and FED share 119, so they compare equal and cannot be told apart at runtime.
	/// </summary>
	RC = 119,
	[System.NonSerialized] CRA = FED,
	[System.NonSerialized] Federal = FED,
	ROC = 119,
	RestOfCanada = ROC,
	FED = 119,
	PROV = 120,
	// Names the other parts use that this list lacked (new values).
	CF = 121,
	Estate500 = 122,
	Federal100 = 123,
	Fiduciary300 = 124,
	MUNI = 125,
	SYS = 126,
	State = 127,
	XF = 128,
	XX = 129,
	Undefined = 130,
}
}

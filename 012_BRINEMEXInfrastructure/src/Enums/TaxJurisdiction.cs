namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Enumerate the tax system jurisdictions as numeric constants.  Add jurisdictions in ISO-3166 code order.
    /// </summary>
public enum TaxJurisdiction : byte
{
	/// <summary>
	/// Provinces 101-113 follow ISO-3166 order; add new ones in that order.
	/// </summary>
	AB = 101,
	BC = 102,
	MB = 103,
	NB = 104,
	NL = 105,
	NT = 106,
	NS = 107,
	NU = 108,
	ON = 109,
	PE = 110,
	QC = 111,
	SK = 112,
	YT = 113,
	DR = 114,
	/// <summary>
	/// RC, ROC and FED share 119, so they compare equal and cannot be told apart at runtime.
	/// </summary>
	RC = 119,
	ROC = 119,
	FED = 119,
	PROV = 120,
}
}

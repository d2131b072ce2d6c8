namespace BRINEMEX.Utilities.Tools;

/// <summary>
/// Captures an enumeration of the technique applied to instance matching.
/// </summary>
public enum InstanceMatchingStrategyEnum
{
	/// <summary>
	/// Indicates that instances are to be ignored completely as part of the search criteria.
	/// </summary>
	IgnoreInstances = 0,
	/// <summary>
	/// Indicates that instances will be searched for as an either/or with the template.
	/// </summary>
	MatchOrTemplate = 1,
	/// <summary>
	/// Indicates that instances will be searched for as exact value matches.
	/// </summary>
	ExactMatch = 2,
	/// <summary>
	/// Indicates that paths match when the shorter one is the end of the longer one, instances
	/// matching exactly.
	/// </summary>
	ContainsLastIdenticalPath = 3
}

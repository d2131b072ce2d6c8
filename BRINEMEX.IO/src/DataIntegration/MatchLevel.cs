namespace BRINEMEX.IO.DataIntegration
{
	/// <summary>
	/// How closely two values agree, from none to exact; NoMatch is the lowest, the callers test
	/// a level against it with ">".
	/// </summary>
	public enum MatchLevel : byte
	{
		NoMatch = 0,
		OneSided = 1,
		FuzzyMatch = 2,
		ExactMatch = 3,
	}
}

using System;

namespace BRINEMEX.Utilities.Tools;

/// <summary>
/// Static constructs to identify the properties of a "moment", as defined by a configured provider.
/// Designed to allow for override by specialized tests.
/// </summary>
public static class SystemDateTime
{
	/// <summary>
	/// Get the datetime representation of "now", consumable by a specific UI layer.
	/// </summary>
	public static Func<DateTime> Now = () => DateTime.UtcNow;

	/// <summary>
	/// Get the datetime representation of "today", consumable by a specific UI layer.
	/// </summary>
	public static Func<DateTime> Today = () => DateTime.Today;
}

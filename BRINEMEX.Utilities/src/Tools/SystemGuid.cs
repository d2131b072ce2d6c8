using System;

namespace BRINEMEX.Utilities.Tools;

/// <summary>
/// Static constructs to identify the properties of a "guid", as defined by a configured provider.
/// Designed to allow for override by specialized tests.
/// </summary>
public static class SystemGuid
{
	/// <summary>
	/// Generate a new global (cross-platform, cross-architecture), unique identifier.
	/// </summary>
	/// <returns>A <see cref="Guid"/> instance that contains a new global identifier.</returns>
	public static Func<Guid> NewGuid = () => Guid.NewGuid();
}

/*
 * Copies a file provider's underlying stream into a new temp file and returns its path, or null
 * for a null provider.
 */
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Extensions
{
	public static class IFileProviderExExtensions
	{
		public static string WriteToTempFile(this IFileProviderEx source)
		{
			if (source == null)
			{
				return null;
			}
			return source.UnderlyingStream.WriteToTempFile();
		}
	}
}

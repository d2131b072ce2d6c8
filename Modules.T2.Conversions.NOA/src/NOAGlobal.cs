/*
 * Holds shared string key names for current-date, HTML file path and year-end values.
 */
namespace Modules.T2.Conversions.NOA
{
	public static class NOAGlobal
	{
		public const string Current_Date = "current-date";

		public const string Html_File_Path = "html-file-path";

		public const string Year_End = "year-end";

		public const string Year_End_Year = "year-end-year";
	}
}

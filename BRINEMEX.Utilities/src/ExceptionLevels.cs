namespace BRINEMEX.Utilities
{
    /// <summary>
    /// The levels that 024 and 007 hand to ExceptionReporter.ReportException by name (as 002's
    /// ExceptionLevel does); the reporter takes a number.
    /// </summary>
    public static class ExceptionImpactEnum
    {
        public const int Fatal = 1;
        public const int Warning = 3;
    }

    public static class ExceptionSeverity
    {
        public const int Critical = 1;
    }

    public static class DebugLevelEnum
    {
        public const int parse = 5;
    }
}

namespace Modules.WinContext
{
    /// <summary>
    /// The levels handed to ExceptionReporter.ReportException; the lowest reports for diagnosis
    /// only.
    /// </summary>
    public static class ExceptionLevel
    {
        public const int Diagnostic = 0;
    }
}

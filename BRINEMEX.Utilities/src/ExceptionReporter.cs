/*
 * Formats an exception as a message line and writes it to the OutputTo delegate, or to the console
 * when none is set, then rethrows unless suppress is true.
 */
#pragma warning disable

using System;

namespace BRINEMEX.Utilities
{
    /// <summary>
    /// Abstracts global error handling into a common place.
    /// </summary>
    public static class ExceptionReporter
    {
        public delegate void WriteToLog(string str);

        public static WriteToLog OutputTo;

        public static void ReportException(int level, Exception exc, bool suppress = false)
        {
            // LookupExceptionCode returns null, which concatenates as an empty string, giving
            // "Exception:  - " followed by the message.
            string msg = "Exception: " + LookupExceptionCode(exc) + " - " + exc.Message;

            if (OutputTo == null)
                Console.WriteLine(msg);
            else
                OutputTo(msg);
            if (suppress == false) throw exc;
        }
        public static string LookupExceptionCode(Exception exc) { return null; }
    }
}

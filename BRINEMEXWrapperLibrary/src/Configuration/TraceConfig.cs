using System.Diagnostics;
using System.IO;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEXWrapperLibrary.Configuration
{
    /// <summary>
    /// Trace setup. The static constructor does the work, so calling the empty Configure is enough
    /// to trigger it once.
    /// </summary>
    static internal class TraceConfig
    {
        static TraceConfig()
        {
            // If we are in an ASP.NET application we can't use this initializer
            // because Trace.Listeners is ReadOnly and will cause a HTTPException
            // that our process can't handle. T2ConvApp will call back into
            // InitTrace() below to update for its configuration
            InitTrace();
        }

        internal static void Configure()
        {
        }

        [Conditional("TRACE")]
        internal static void InitTrace()
        {
            // The log file is a fixed name in the user's temp folder, shared by every process that
            // uses this library.
            string path = Path.Combine(Path.GetTempPath(), "dt#conv.log");
            // The base listener is a text file where all trace messages will
            // be written for the application
            Trace.AutoFlush = true;
            // Sets up the main BRINEMEX.IO trace source
            InitMainTrace(new RewindTextWriterTraceListener(path));
        }

        /// <summary>
        /// Only the "BRINEMEX.IO" source is configured, at full verbosity, writing to both the shared
        /// file and the console.
        /// </summary>
        [Conditional("TRACE")]
        private static void InitMainTrace(TraceListener sharedListener)
        {
            // Sets up the main BRINEMEX.IO trace source
            var traceSource = new TraceSource("BRINEMEX.IO");
            traceSource.Switch.Level = SourceLevels.All;
            traceSource.Listeners.Add(sharedListener);
            traceSource.Listeners.Add(new ConsoleTraceListener());
        }

        /// <summary>
        /// Compiled in only for DEBUG builds. It logs the "KeywordFactory" source to the same
        /// shared listener.
        /// </summary>
        [Conditional("DEBUG")]
        private static void InitDetailedTrace(TraceListener sharedListener)
        {
            var traceSource = new TraceSource("KeywordFactory");
            traceSource.Switch.Level = SourceLevels.All;
            traceSource.Listeners.Add(sharedListener);
        }
    }
}

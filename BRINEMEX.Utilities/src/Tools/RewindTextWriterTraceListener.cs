/*
 * A file trace listener whose log file is emptied at construction.
 */
using System.Diagnostics;

namespace BRINEMEX.Utilities.Tools
{
    public class RewindTextWriterTraceListener : TextWriterTraceListener
    {
        public RewindTextWriterTraceListener(string fileName) : this(fileName, null)
        {
        }

        public RewindTextWriterTraceListener(string fileName, string name) : base(fileName, name)
        {
            // OpenOrCreate plus SetLength(0) creates a missing file or truncates an existing one,
            // so output starts empty.
            using (var fs = new System.IO.FileStream(fileName, System.IO.FileMode.OpenOrCreate))
            {
                fs.SetLength(0);
            }
        }
    }
}

/*
 * Buffers text in memory as a StringWriter. Each Write and WriteLine override passes its arguments
 * straight to the base implementation, so the output matches a plain StringWriter. The accumulated
 * text is read back with ToString.
 */
using System.IO;

namespace BRINEMEX.Utilities.Tools
{
    public class DebugWindowWriter : StringWriter
    {
        public override void Write(object value)
        {
            base.Write(value);
        }

        public override void Write(string format, object arg0)
        {
            base.Write(format, arg0);
        }

        public override void Write(string format, object arg0, object arg1)
        {
            base.Write(format, arg0, arg1);
        }

        public override void Write(string format, object arg0, object arg1, object arg2)
        {
            base.Write(format, arg0, arg1, arg2);
        }

        /// <summary>
        /// Formatting follows string.Format rules, so a placeholder index beyond the length of arg
        /// throws FormatException.
        /// </summary>
        public override void Write(string format, params object[] arg)
        {
            base.Write(format, arg);
        }

        public override void Write(string value)
        {
            base.Write(value);
        }

        /// <summary>
        /// Each WriteLine overload appends the writer's NewLine after the text, just as the base
        /// class does.
        /// </summary>
        public override void WriteLine(object value)
        {
            base.WriteLine(value);
        }

        public override void WriteLine(string format, object arg0)
        {
            base.WriteLine(format, arg0);
        }

        public override void WriteLine(string format, object arg0, object arg1)
        {
            base.WriteLine(format, arg0, arg1);
        }

        public override void WriteLine(string format, object arg0, object arg1, object arg2)
        {
            base.WriteLine(format, arg0, arg1, arg2);
        }

        public override void WriteLine(string format, params object[] arg)
        {
            base.WriteLine(format, arg);
        }

        public override void WriteLine(string value)
        {
            base.WriteLine(value);
        }
    }
}

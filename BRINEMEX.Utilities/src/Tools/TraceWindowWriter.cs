/*
 * Sends everything written to it both to System.Diagnostics.Trace and to the StringWriter's own
 * buffer, so the text is traced and can still be read back. Each Write and WriteLine overload
 * formats its arguments once for Trace, then passes the original format and arguments on to the
 * base class, which formats them again for the buffer.
 */
using System.Diagnostics;
using System.IO;

namespace BRINEMEX.Utilities.Tools;

/// <summary>
/// Implementation of a TextWriter class that properly writes whatever is logged to it into the trace window.
/// </summary>
public class TraceWindowWriter : StringWriter
{
	#region Override Write functions

	public override void Write(object value)
	{
		Trace.Write(value);
		base.Write(value);
	}
	public override void Write(string format, object arg0)
	{
		// If the format string is invalid, string.Format throws before either target is written,
		// so neither Trace nor the buffer receives partial text.
		Trace.Write(string.Format(format, arg0));
		base.Write(format, arg0);
	}
	public override void Write(string format, object arg0, object arg1)
	{
		Trace.Write(string.Format(format, arg0, arg1));
		base.Write(format, arg0, arg1);
	}
	public override void Write(string format, object arg0, object arg1, object arg2)
	{
		Trace.Write(string.Format(format, arg0, arg1, arg2));
		base.Write(format, arg0, arg1, arg2);
	}
	public override void Write(string format, params object[] arg)
	{
		Trace.Write(string.Format(format, arg));
		base.Write(format, arg);
	}
	public override void Write(string value)
	{
		Trace.Write(value);
		base.Write(value);
	}

	public override void WriteLine()
	{
		// Trace is given an empty line, so its output ends the line just as the buffer does.
		Trace.WriteLine(string.Empty);
		base.WriteLine();
	}
	public override void WriteLine(object value)
	{
		Trace.WriteLine(value);
		base.WriteLine(value);
	}
	public override void WriteLine(string format, object arg0)
	{
		Trace.WriteLine(string.Format(format, arg0));
		base.WriteLine(format, arg0);
	}
	public override void WriteLine(string format, object arg0, object arg1)
	{
		Trace.WriteLine(string.Format(format, arg0, arg1));
		base.WriteLine(format, arg0, arg1);
	}
	public override void WriteLine(string format, object arg0, object arg1, object arg2)
	{
		Trace.WriteLine(string.Format(format, arg0, arg1, arg2));
		base.WriteLine(format, arg0, arg1, arg2);
	}
	public override void WriteLine(string format, params object[] arg)
	{
		Trace.WriteLine(string.Format(format, arg));
		base.WriteLine(format, arg);
	}
	public override void WriteLine(string value)
	{
		Trace.WriteLine(value);
		base.WriteLine(value);
	}

	#endregion

}

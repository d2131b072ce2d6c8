/*
 * Generic event argument types carrying one value, or a second one through the derived class, each
 * set once at construction.
 */
using System;

namespace BRINEMEX.Infrastructure
{
	public class EventArgs<T> : System.EventArgs
	{
		/// <summary>
		/// Hides System.EventArgs.Empty; its Value is default(T), for example null or 0.
		/// </summary>
		public static readonly new EventArgs<T> Empty = new EventArgs<T>(default(T));

		public EventArgs(T value)
		{
			Value = value;
		}

		public T Value { get; private set; }
	}

	public class EventArgs<T, T2> : EventArgs<T>
	{
		public EventArgs(T value, T2 value2)
			: base(value)
		{
			Value2 = value2;
		}

		public T2 Value2 { get; private set; }
	}
}

/*
 * Hands out increasing Int32 numbers, one per read of NextInstance or per implicit conversion,
 * using an atomic increment so concurrent callers get distinct values. The first value is one more
 * than the start: 1 by default, 6 after a start of 5.
 */
using System;
using System.Threading;

namespace BRINEMEX.IO.Tools
{
    public class InstanceGenerator
    {
        public InstanceGenerator() { }

        public InstanceGenerator(Int32 start)
        {
            this.nextInstance = start;
        }

        public InstanceGenerator(InstanceGenerator other)
        {
            this.nextInstance = other.nextInstance;
        }

        private Int32 nextInstance;
        public Int32 NextInstance
        {
            get { return Interlocked.Increment(ref nextInstance); }
        }

        public static implicit operator Int32(InstanceGenerator generator)
        {
            return generator?.NextInstance ?? 0;
        }

        public static implicit operator Int16(InstanceGenerator generator)
        {
            // Convert.ToInt16 throws OverflowException once the number passes 32767.
            return Convert.ToInt16(generator?.NextInstance ?? 0);
        }
    }
}

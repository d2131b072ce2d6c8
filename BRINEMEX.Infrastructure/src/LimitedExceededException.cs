/*
 * Exception type with the three usual constructors, adding no members, so catch blocks can tell it
 * apart by type.
 */
using System;

namespace BRINEMEX.Infrastructure
{
    public class LimitedExceededException : Exception
    {
        public LimitedExceededException() { }
        public LimitedExceededException(string message) : base(message) { }
        public LimitedExceededException(string message, Exception inner) : base(message, inner) { }
    }
}

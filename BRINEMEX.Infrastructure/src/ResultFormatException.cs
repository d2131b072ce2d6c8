/*
 * Exception type with the three usual constructors and no added members, so catch blocks can tell
 * it apart by type.
 */
using System;

namespace BRINEMEX.Infrastructure
{
    public class ResultFormatException : Exception
    {
        public ResultFormatException() { }
        public ResultFormatException(string message) : base(message) { }
        public ResultFormatException(string message, Exception inner) : base(message, inner) { }
    }
}

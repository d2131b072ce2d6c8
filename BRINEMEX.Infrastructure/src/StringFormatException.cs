/*
 * Exception type with the three usual constructors and no added members, so catch blocks can tell
 * it apart by type.
 */
using System;

namespace BRINEMEX.Infrastructure
{
    public class StringFormatException : Exception
    {
        public StringFormatException() { }
        public StringFormatException(string message) : base(message) { }
        public StringFormatException(string message, Exception inner) : base(message, inner) { }
    }
}

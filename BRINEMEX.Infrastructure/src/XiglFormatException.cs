/*
 * Exception type with the three usual constructors and no added members, distinguished only by its
 * type.
 */
using System;

namespace BRINEMEX.Infrastructure
{
    public class XiglFormatException : Exception
    {
        public XiglFormatException() { }
        public XiglFormatException(string message) : base(message) { }
        public XiglFormatException(string message, Exception inner) : base(message, inner) { }
    }
}

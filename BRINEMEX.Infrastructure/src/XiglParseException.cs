/*
 * Exception type with the three usual constructors and no added members, distinguished only by its
 * type.
 */
using System;

namespace BRINEMEX.Infrastructure
{
    public class XiglParseException : Exception
    {
        public XiglParseException() { }
        public XiglParseException(string message) : base(message) { }
        public XiglParseException(string message, Exception inner) : base(message, inner) { }
    }
}

/*
 * Exception type with the three usual constructors and no added members, so catch blocks can tell
 * it apart by type.
 */
using System;

namespace BRINEMEX.Infrastructure
{
    public class XiglBindingException : Exception
    {
        public XiglBindingException() { }
        public XiglBindingException(string message) : base(message) { }
        public XiglBindingException(string message, Exception inner) : base(message, inner) { }
    }
}

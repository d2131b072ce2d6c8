/*
 * Throws a plain Exception with the given text; when a nonzero code is given, the inner exception
 * is wrapped in another one that carries the code. Example: code 42 gives an inner exception with
 * message "code: 42", whose own inner exception is ex.
 */
using System;
using System.Diagnostics;

namespace BRINEMEX.Infrastructure.Extensions
{
    public static class ErrorHandler
    {
        /// <summary>
        /// Conditional DEBUG removes calls, including argument evaluation, from builds without that
        /// symbol, so it cannot be relied on to stop execution.
        /// </summary>
        [Conditional("DEBUG")]
        public static void ThrowDebugException(String text, Int32? code = null, Exception ex = null)
        {
            Exception inner = null;

            if (code.HasValue && (code != 0))
            {
                inner = new Exception("code: " + code, ex);
            }
            else
            {
                inner = ex;
            }

            throw new Exception(text, inner);
        }

        public static void ThrowException(String text, Int32? code = null, Exception ex = null)
        {
            Exception inner = null;

            if (code.HasValue && (code != 0))
            {
                inner = new Exception("code: " + code, ex);
            }
            else
            {
                inner = ex;
            }

            throw new Exception(text, inner);
        }
    }
}

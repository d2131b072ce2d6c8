/*
 * Produces typed null values: As gives a null of any reference type, and OfType passes null
 * through Convert.ChangeType.
 */
using System;
using System.Diagnostics;

namespace BRINEMEX.IO.Tools
{
    [DebuggerStepThrough]
    public sealed class Null
    {
        public static T As<T>() where T : class
        {
            return (T)null;
        }

        public static Object OfType(Type type)
        {
            return Convert.ChangeType(null, type);
        }
    }
}

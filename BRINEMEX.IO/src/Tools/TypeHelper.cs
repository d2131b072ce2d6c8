/*
 * Reflection helpers: creating an instance of a Type through a compiled parameterless-constructor
 * expression, plus small tests on Types.
 */
using System;
using System.Collections.Generic;

namespace BRINEMEX.IO.Tools
{
    public static class TypeHelper
    {
        public static Func<object> CreateDefaultConstructor(Type type)
        {
            // Expression.New throws for types without a parameterless constructor. The lambda is
            // rebuilt and compiled on every call, including each call to New.
            var ctor = System.Linq.Expressions.Expression.New(type);
            return System.Linq.Expressions.Expression.Lambda<Func<object>>(ctor).Compile();
        }

        public static object New(Type type) => CreateDefaultConstructor(type)?.Invoke();
        /// <summary>
        /// The as-cast yields null when the created object is not a T.
        /// </summary>
        public static T New<T>() where T : class { return New(typeof(T)) as T; }

        /// <summary>
        /// Matches by name the non-generic IEnumerable, so string and every generic collection
        /// count as enumerable.
        /// </summary>
        public static bool IsEnumerable(this Type type) { return type?.GetInterface("IEnumerable") != null; }
        /// <summary>
        /// True when a string can be assigned to the type, such as string, object or IEnumerable,
        /// not only string itself.
        /// </summary>
        public static bool IsString(this Type type) { return type?.IsAssignableFrom(typeof(string)) == true; }

        /// <summary>
        /// Exact type equality: subclasses and implemented interfaces do not match.
        /// </summary>
        public static bool Matches<T>(this Type type) { return type == typeof(T); }
        public static bool MatchesAny<T1, T2>(Type type) { return Matches<T1>(type) || Matches<T2>(type); }
        public static bool MatchesAny<T1, T2, T3>(Type type) { return Matches<T1>(type) || MatchesAny<T2, T3>(type); }
        public static bool MatchesAny<T1, T2, T3, T4>(Type type) { return Matches<T1>(type) || MatchesAny<T2, T3, T4>(type); }
    }
}

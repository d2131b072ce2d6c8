/*
 * Wraps caller-supplied delegates as an IEqualityComparer, so LINQ methods and collections can use
 * ad hoc equality without a dedicated class.
 */
using System;
using System.Collections.Generic;

namespace BRINEMEX.Utilities.Tools
{
    public class LambdaEqualityComparer<TSource> : IEqualityComparer<TSource>
    {
        private readonly Func<TSource, TSource, bool> EqualsFunc = (x, y) => false;
        private readonly Func<TSource, int> GetHashCodeFunc = (x) => 0;

        /// <summary>
        /// The private constructor means every instance receives an equals delegate.
        /// </summary>
        private LambdaEqualityComparer() { }

        public LambdaEqualityComparer(Func<TSource, TSource, bool> equals, Func<TSource, int> getHashCode = null)
        {
            if (equals == null)
            {
                throw new ArgumentNullException();
            }

            this.EqualsFunc = equals;
            // Without a getHashCode delegate every value hashes to 0, so hashed lookups still work
            // but rely entirely on EqualsFunc.
            this.GetHashCodeFunc = getHashCode ?? this.GetHashCodeFunc;
        }

        public bool Equals(TSource x, TSource y)
        {
            return EqualsFunc(x, y);
        }

        public int GetHashCode(TSource obj)
        {
            return GetHashCodeFunc(obj);
        }
    }
}

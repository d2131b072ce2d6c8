/*
 * Adds BitArray operations that grow arrays to fit instead of throwing on length mismatches; new
 * bits start as false.
 */
using System;
using System.Collections;

namespace BRINEMEX.Infrastructure.Extensions
{
    public static class BitArrayExtensions
    {
        public static void SetExpand(this BitArray source, Int32 index, Boolean value)
        {
            if (source != null)
            {
                // Example: with length 3 and index 5 the array grows to 6 bits; a negative index
                // skips the growth and Set throws.
                if (source.Length <= index)
                {
                    source.Length = (index + 1);
                }

                source.Set(index, value);
            }
        }

        public static BitArray OrExpand(this BitArray source, BitArray value)
        {
            if ((source != null) && (value != null))
            {
                // Works on a copy so the caller's value keeps its length; the shorter side is
                // padded with false before Or.
                var right = new BitArray(value);

                if (source.Length < right.Length)
                {
                    source.Length = right.Length;
                }
                else if (source.Length > right.Length)
                {
                    right.Length = source.Length;
                }

                source.Or(right);
            }

            return source;
        }
    }
}

/*
 * Adds character-level string helpers: finding, removing and counting leading characters by set or
 * predicate, cutting strings into fixed-width pieces and turning digit text into integers. Most
 * throw ArgumentNullException on null inputs before doing any work.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRINEMEX.Infrastructure.Extensions
{
    public static class StringExtensions
    {
        public static Int32 IndexOfAny(this String source, Predicate<Char> match)
        {
            if ((source == null) || (match == null))
            {
                throw new ArgumentNullException();
            }

            return Array.FindIndex(source.ToCharArray(), match);
        }

        public static String RemoveAll(this String source, Char[] excluded)
        {
            if ((source == null) || (excluded == null))
            {
                throw new ArgumentNullException();
            }

            // Splitting on the excluded characters and joining with nothing drops them: "a-b_c"
            // with '-' and '_' gives "abc". An empty array makes Split break on white space, so
            // white space is removed instead.
            return String.Join(String.Empty, source.Split(excluded));
        }

        public static String[] SplitFixedLength(this String source, Int32 length)
        {
            // ToArray runs the iterator at once, so argument errors are thrown here rather than on
            // a later enumeration. Example: "abcdefg" with length 3 gives "abc", "def", "g"; an
            // empty string gives an empty array.
            return source.SplitFixedLengthImpl(length).ToArray();
        }

        private static IEnumerable<String> SplitFixedLengthImpl(this String source, Int32 length)
        {
            if (source == null)
            {
                throw new ArgumentNullException();
            }

            if (length <= 0)
            {
                throw new ArgumentOutOfRangeException(length.ToString());
            }

            var start = 0;

            while (start < source.Length)
            {
                yield return source.Substring(start, Math.Min(length, source.Length - start));

                start += length;
            }
        }

        public static Boolean StartsWithAny(this String source, Char[] carray)
        {
            if ((source == null) || (carray == null))
            {
                throw new ArgumentNullException();
            }

            if (!String.IsNullOrEmpty(source))
            {
                var first = source[0];

                for (var i = 0; i < carray.Length; i++)
                {
                    if (carray[i] == first)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public static Int32 Span(this String source, Char[] mask)
        {
            // A null mask array is only noticed when the first character is tested, so an empty
            // source returns 0 without error.
            return source.Span(x => mask.Contains(x));
        }

        public static Int32 Span(this String source, Predicate<Char> mask)
        {
            if ((source == null) || (mask == null))
            {
                throw new ArgumentNullException();
            }

            // Returns the length of the leading run of matching characters: "  x" with a space
            // mask gives 2.
            for (var result = 0; result < source.Length; result++)
            {
                if (!mask(source[result]))
                {
                    return result;
                }
            }

            return source.Length;
        }

        public static Int32[] ToDigitArray(this String source)
        {
            if (String.IsNullOrWhiteSpace(source))
            {
                throw new ArgumentNullException();
            }

            var result = new Int32[source.Length];

            for (var inc = 0; inc < source.Length; inc++)
            {
                // Any non-digit character makes Int32.Parse throw FormatException; "2019" gives 2,
                // 0, 1, 9.
                result[inc] = Int32.Parse(source[inc].ToString());
            }

            return result;
        }
    }
}

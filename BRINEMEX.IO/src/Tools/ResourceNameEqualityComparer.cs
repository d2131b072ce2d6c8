/*
 * Compares resource names as if the platform's directory separators were dots, so with '/' as a
 * separator "img/logo.png" equals "img.logo.png". Comparison and hashing both go through
 * UnderlyingEqualityComparer, a static setting shared by every instance, which is ordinal and
 * case-insensitive by default. Assigning null to it restores that default.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BRINEMEX.IO.Tools
{
    public class ResourceNameEqualityComparer : EqualityComparer<String>
    {
        private static readonly IEqualityComparer<String> _DefaultStringComparer = StringComparer.OrdinalIgnoreCase;
        private static IEqualityComparer<String> _UnderlyingEqualityComparer;

        public override Boolean Equals(String x, String y)
        {
            // Null equals only null, and GetHashCode gives it 0.
            return (x != null && y != null) ? UnderlyingEqualityComparer.Equals(NormalizeString(x), NormalizeString(y))
                 : x == null && y == null;
        }

        public static String NormalizeString(String input)
        {
            String result = input;
            if (!String.IsNullOrEmpty(input))
            {
                // Empty or null input is returned unchanged.
                result = input
                       .Replace(Path.DirectorySeparatorChar, '.')
                       .Replace(Path.AltDirectorySeparatorChar, '.');
            }
            return result;

        }

        public override Int32 GetHashCode(String obj)
        {
            // Hashes with the underlying comparer, so names that compare equal hash equally.
            return obj == null ? 0 : UnderlyingEqualityComparer.GetHashCode(NormalizeString(obj));
        }

        public static IEqualityComparer<String> UnderlyingEqualityComparer
        {
            get
            {
                return _UnderlyingEqualityComparer ?? _DefaultStringComparer;
            }
            set
            {
                _UnderlyingEqualityComparer = value ?? _DefaultStringComparer;
            }
        }
    }
}

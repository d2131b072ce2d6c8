/*
 * Compares and tests equality of VersionNumber values over a chosen count of leading slots: major,
 * minor, patch, and a fourth slot taken from the pre-release tag's hash code. After those slots,
 * an optional string comparer decides on the tags themselves. Compare, Equals and GetHashCode all
 * walk the same Parts table up to SignificantPositions. Two versions that differ only beyond that
 * count therefore compare equal and hash alike. The static properties build a new comparer on each
 * access, with preset slot counts and tag handling.
 */
using System;
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Comparers
{
    public class VersionNumberComparer : IComparer<VersionNumber>, IEqualityComparer<VersionNumber>
    {
        public VersionNumberComparer() : this(3)
        {
        }

        public VersionNumberComparer(int significantPositions) : this(significantPositions, null)
        {
        }

        public VersionNumberComparer(int significantPositions, StringComparer preReleaseComparer)
        {
            // Parts holds four entries, so the valid range is 0 to 4; with 0, only the tag
            // comparer, if set, decides.
            if (significantPositions < 0 || significantPositions > Parts.Length)
            {
                throw new ArgumentException(nameof(significantPositions));
            }

            SignificantPositions = significantPositions;
            PreReleaseComparer = preReleaseComparer;
        }

        public int SignificantPositions { get; }

        public StringComparer PreReleaseComparer { get; protected set; }

        public static StringComparer DefaultPreReleaseComparer => StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// The parameterless constructor gives three slots, and the initializer then sets the tag
        /// comparer through the protected setter, so exact means major, minor, patch plus a
        /// case-insensitive tag.
        /// </summary>
        public static IComparer<VersionNumber> ExactComparer => new VersionNumberComparer {PreReleaseComparer = DefaultPreReleaseComparer};
        public static IEqualityComparer<VersionNumber> ExactEqualityComparer => new VersionNumberComparer {PreReleaseComparer = DefaultPreReleaseComparer};

        /// <summary>
        /// Each access returns a fresh instance; instances with the same settings still count as
        /// equal through the Equals override below.
        /// </summary>
        public static IComparer<VersionNumber> MajorComparer => new VersionNumberComparer(1);
        public static IEqualityComparer<VersionNumber> MajorEqualityComparer => new VersionNumberComparer(1);

        public static IComparer<VersionNumber> MajorMinorComparer => new VersionNumberComparer(2);
        public static IEqualityComparer<VersionNumber> MajorMinorEqualityComparer => new VersionNumberComparer(2);

        public static IComparer<VersionNumber> MajorMinorPreReleaseComparer => new VersionNumberComparer(2, DefaultPreReleaseComparer);
        public static IEqualityComparer<VersionNumber> MajorMinorPreReleaseEqualityComparer => new VersionNumberComparer(2, DefaultPreReleaseComparer);


        /// <summary>
        /// A null version reads as 0 in every slot and a missing patch reads as 0, so 1.2 and 1.2.0
        /// match here.
        /// </summary>
        private static readonly Func<VersionNumber, int>[] Parts =
        {
            vn => vn?.Major ?? 0,
            vn => vn?.Minor ?? 0,
            vn => vn?.Patch ?? 0,
            vn => vn?.PreRelease?.GetHashCode() ?? 0
        };

        private const int equal = 0;

        public int Compare(VersionNumber x, VersionNumber y)
        {
            var intComparer = Comparer<int>.Default;

            var result = 0;
            for (var i = 0; i < SignificantPositions; i++)
            {
                // Example with two slots: 1.4.0 against 1.10.0 has equal majors, then minor 4
                // against 10 gives a negative result, and the loop returns it.
                result = intComparer.Compare(Parts[i](x), Parts[i](y));
                if (result != equal)
                {
                    return result;
                }
            }

            // A null version reads as having no tag whenever a tag comparer is set.
            result = PreReleaseComparer?.Compare(x?.PreRelease, y?.PreRelease) ?? equal;
            return result;
        }

        public bool Equals(VersionNumber x, VersionNumber y)
        {
            // VersionNumber defines no == operator, so this is a reference check; two nulls or the
            // same instance are equal at once.
            if (x == y)
            {
                return true;
            }

            var intComparer = EqualityComparer<int>.Default;

            for (var i = 0; i < SignificantPositions; i++)
            {
                if (!intComparer.Equals(Parts[i](x), Parts[i](y)))
                {
                    return false;
                }
            }

            // With no tag comparer, tags count only through the hash slot, and only when four
            // slots are used.
            return PreReleaseComparer?.Equals(x.PreRelease, y.PreRelease) ?? true;
        }

        public int GetHashCode(VersionNumber obj)
        {
            var output = 0;
            for (var i = 0; i < SignificantPositions; i++)
            {
                // XOR of the same slots that Equals checks, so equal values hash alike; for
                // example, 1.2.3 hashes to 1^2^3 = 0.
                output = output ^ Parts[i](obj);
            }

            return output;
        }

        public override bool Equals(object obj)
        {
            var other = obj as VersionNumberComparer;
            // Comparers are judged equal when their settings hash alike.
            return other != null && GetHashCode() == other.GetHashCode();
        }

        public override int GetHashCode()
        {
            return SignificantPositions ^ (PreReleaseComparer?.GetHashCode() ?? 0);
        }
    }
}

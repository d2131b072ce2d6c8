/*
 * Holds an immutable major.minor version with an optional patch and pre-release tag. Parse and
 * TryParse share one splitter that fills the first three integer segments in order and keeps the
 * last non-numeric segment as the tag. Both require major and minor to be present. Equals matches
 * all four fields, with a case-sensitive tag. Hashing goes through ToString, which prints a
 * missing patch as 0. CompareTo orders by major, minor and patch, then by tag, with a stable
 * version above a tagged one.
 */
using System;
using System.Linq;

namespace BRINEMEX.Infrastructure
{
    public class VersionNumber : IComparable<VersionNumber>
    {
        private readonly int major;
        private readonly int minor;
        private readonly int? patch;
        private readonly string preRelease;

        public VersionNumber(int major, int minor, int? patch, string preRelease = null)
        {
            this.major = major;
            this.minor = minor;
            this.patch = patch;
            // Only null counts as no tag, so an empty or blank tag still makes Stable false.
            this.preRelease = preRelease?.Trim();
        }

        public int Major => major;
        public int Minor => minor;
        public int? Patch => patch;
        public string PreRelease => preRelease;
        public bool Stable => PreRelease == null;

        public static VersionNumber Parse(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                throw new FormatException(input);
            }

            int? major, minor, patch = null;
            string preRelease = null;

            parse(input, out major, out minor, out patch, out preRelease);

            // Input such as "5" fills only major, so it is rejected here; TryParse returns false
            // in the same case.
            if (major == null || minor == null)
            {
                throw new FormatException($"{major}.{minor}");
            }

            return new VersionNumber(major.Value, minor.Value, patch, preRelease);
        }

        public static bool TryParse(string input, out VersionNumber version)
        {
            version = null;

            if (string.IsNullOrEmpty(input))
            {
                return false;
            }

            int? major, minor, patch = null;
            string preRelease = null;

            parse(input, out major, out minor, out patch, out preRelease);

            if (major == null || minor == null)
            {
                return false;
            }

            version = new VersionNumber(major.Value, minor.Value, patch, preRelease);
            return true;
        }

        private static void parse(string input, out int? major, out int? minor, out int? patch,
            out string preRelease)
        {
            // Example: "1.0-beta.2" splits into 1, 0, beta, 2, giving major 1, minor 0, tag beta
            // and patch 2. Integers after the third are ignored, and a later text segment replaces
            // an earlier tag.
            var parts = input.Split('.', '-', ',');
            major = null;
            minor = null;
            patch = null;
            preRelease = null;

            var curNum = 0;
            string curVal = null;

            foreach (var s in parts)
            {
                curVal = s.Trim();

                if (int.TryParse(curVal, out curNum))
                {
                    if (major == null)
                    {
                        major = curNum;
                    }
                    else if (minor == null)
                    {
                        minor = curNum;
                    }
                    else if (patch == null)
                    {
                        patch = curNum;
                    }
                }
                else
                {
                    preRelease = curVal;
                }
            }
        }

        /// <summary>
        /// Drops the patch and keeps an unstable version unstable by using an empty tag, which
        /// ToString then leaves out of the text.
        /// </summary>
        public static VersionNumber CopyShort(VersionNumber input) => new VersionNumber(input.Major, input.Minor, null, input.Stable ? null : "");

        /// <summary>
        /// Keeps the first version's major, minor and tag, and sets the patch to one more than the
        /// highest patch among all arguments. Example: 1.2.3, 1.2.7 and 1.5 give 1.2.8, because a
        /// null patch is skipped, except on the first argument, where it counts as 0.
        /// </summary>
        public static VersionNumber IncrementPatch(params VersionNumber[] args)
        {
            if (args == null || args.Length < 1)
            {
                throw new FormatException(nameof(args));
            }

            var first = args[0];
            var highest = first.Patch ?? 0;
            foreach (var arg in args.Skip(1))
            {
                if (arg.Patch != null && arg.Patch > highest)
                {
                    highest = arg.Patch.Value;
                }
            }

            return new VersionNumber(first.Major, first.Minor, ++highest, first.PreRelease);
        }

        public override bool Equals(object obj)
        {
            if ((obj is VersionNumber other) == false)
            {
                return false;
            }

            // String != compares ordinally and with case, unlike the comparer's case-insensitive
            // default.
            if (other.Major != Major || other.Minor != Minor || other.Patch != Patch || other.PreRelease != preRelease)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Equal values always print alike, so they share a hash; 1.2 and 1.2.0 also share one,
            // though they are not Equal.
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            // A missing patch prints as 0.
            var output = $"{major}.{minor}.{patch.GetValueOrDefault()}";

            if (!string.IsNullOrWhiteSpace(preRelease))
            {
                output = output + "-" + preRelease;
            }

            return output;
        }

        /// <summary>
        /// "s" and "short" give major.minor, and "sp" adds the tag when it is not blank, otherwise
        /// falling back to major.minor. Any other format gives the full ToString.
        /// </summary>
        public string ToString(string format)
        {
            switch (format)
            {
                case "s":
                case "short":

                    return $"{major}.{minor}";
                case "sp":
                    if (!string.IsNullOrWhiteSpace(preRelease))
                    {
                        return $"{major}.{minor}-{preRelease}";
                    }

                    break;
                default:
                    return ToString();
            }

            return $"{major}.{minor}";
        }

        public int CompareTo(VersionNumber other)
        {
            if (Equals(other))
            {
                return 0;
            }

            if (Major != other.Major)
            {
                if (Major > other.Major)
                {
                    return 1;
                }

                return -1;
            }

            if (Minor != other.Minor)
            {
                if (Minor > other.Minor)
                {
                    return 1;
                }

                return -1;
            }

            if (Patch != other.Patch)
            {
                if (Patch > other.Patch)
                {
                    return 1;
                }

                return -1;
            }

            // Two tags are compared ordinally, character by character.
            if (PreRelease != null && other.PreRelease != null)
            {
                // Equals has already ruled out identical tags here, so the result is never 0.
                if (string.CompareOrdinal(PreRelease, other.PreRelease) > 0)
                {
                    return 1;
                }

                return -1;
            }

            // With equal numbers, a stable version sorts after a tagged one; for example, 1.2.3 is
            // greater than 1.2.3-beta.
            if (other.PreRelease != null)
            {
                if (PreRelease == null)
                {
                    return 1;
                }

                return -1;
            }

            if (PreRelease == null)
            {
                return 1;
            }

            return -1;
        }
    }
}

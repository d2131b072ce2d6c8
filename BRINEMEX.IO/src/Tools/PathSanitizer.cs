using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRINEMEX.Infrastructure;

namespace BRINEMEX.IO.Tools
{
    public static class PathSanitizer
    {
        /// <summary>
        /// Invalid path and file name characters
        /// (: \ and / are tolerated when checking a likely path)
        /// </summary>
        private static readonly HashSet<Char> _InvalidChars = new HashSet<Char>(Path.GetInvalidPathChars().Concat(Path.GetInvalidFileNameChars()));

        /// <summary>
        /// Determines if the text is a likely file path
        /// </summary>
        public static Boolean IsLikelyFilePath(String text)
        {
            Boolean result = false;
            // 260 is the classic Windows MAX_PATH; text with no separators must be a single short
            // line with a dot to count.
            if (!String.IsNullOrEmpty(text) && text.Length <= 260)
            {
                if (text.Contains("\\") || text.Contains("/")
                    || (text.Contains(".") && !text.Contains("\n") && !text.Contains("\r") && text.Length < 200))
                {
                    // Separators and drive colons are also in the file-name invalid set, so they
                    // are exempted here.
                    if (!text.Any(ch => ch != '/' && ch != '\\' && ch != ':' && _InvalidChars.Contains(ch)))
                    {
                        try
                        {
                            // A relative candidate needs a real extension: "a.txt" passes, "a."
                            // and "abc" do not.
                            result = Path.IsPathRooted(text) || (!text.EndsWith(".") && Path.ChangeExtension(text, null) != text);
                        }
                        catch (Exception)
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Opinionated file path sanitizer.
        /// </summary>
        public static String SanitizeFilePath(String filePath, String basePath = null)
        {
            //file path being null is invalid
            if (String.IsNullOrEmpty(filePath)) { return null; }

            try
            {
                // Nul characters become spaces before checks so they cannot split the path.
                filePath = filePath.Replace('\0', ' ').Trim();
                //no dot dot, no home, no root
                if (filePath.Contains("..") || filePath.Contains("~") || filePath.StartsWith("/") || filePath.Contains("//") || filePath.Any(Path.GetInvalidPathChars().Contains))
                {
                    return null;
                }

                if (basePath == null)
                {
                    // Without an explicit base the configured temp folder is used; an empty one
                    // rejects every path.
                    basePath = ConfigValues.Instance.TempPath;
                }
                if (String.IsNullOrEmpty(basePath))
                {
                    //unreasonable if we get here (we have to be able to lock (WARN or ERR) this down to a specific place as a last resort)
                    return null;
                }
                var baseDir = (basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) || basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString())) ? basePath : basePath + Path.DirectorySeparatorChar;

                if (Path.IsPathRooted(filePath))
                {
                    var full = Path.GetFullPath(filePath);
                    // Rooted paths must resolve inside the base folder; comparison ignores case.
                    if (!(full + Path.DirectorySeparatorChar).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                    {
                        return null;
                    }
                    return full;
                }

                // GetFullPath collapses any remaining relative segments before the containment
                // check.
                var abs = Path.GetFullPath(Path.Combine(basePath, filePath));
                if (!(abs + Path.DirectorySeparatorChar).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
                return abs;
            } catch (Exception)
            {
                // Any failure from path APIs is turned into null, so null means rejected for every
                // reason.
                return null;
            }
        }
    }
}

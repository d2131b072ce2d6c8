/*
 * Provides static string helpers: case normalization, stripping input down to digits or
 * alphanumerics and regrouping it with dashes, and a Compress/Decompress pair that round-trips
 * text through UTF-16 bytes, GZip and Base64. The two cached regexes are shared by the digit and
 * license-key formatters. Decompress only accepts text produced by Compress, since it undoes the
 * same steps in reverse order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace BRINEMEX.Utilities
{
    public static class StringFormatter
    {
        /// <summary>
        /// Matches each character that is not an ASCII letter or digit, so Replace removes them.
        /// </summary>
        private static readonly Regex regLicense = new Regex(@"[^0-9a-zA-Z]");
        private static readonly Regex regNumbers = new Regex(@"[^0-9]");

        /// <summary>
        /// Capitalizes the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static string Capitalize(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            // Lowercases everything first so only the first character ends upper-case, e.g. "hELLO
            // wORLD" becomes "Hello world".
            char[] sa = input.ToLower().ToCharArray();
            sa[0] = char.ToUpper(sa[0]);
            return string.Concat(sa);
        }

        /// <summary>
        /// Formats the digits.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static string FormatDigits(this string input)
        {            
            // Removes every non-digit, e.g. "(555) 123" gives "555123"; a null input makes
            // Regex.Replace throw.
            return regNumbers.Replace(input, string.Empty);
        }
        /// <summary>
        /// Formats the SIN.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static string FormatSIN(string input)
        {
            // Null or whitespace gives null, but input with no digits gives an empty string.
            if (string.IsNullOrWhiteSpace(input))
            {
                return null;
            }

            string numbers = regNumbers.Replace(input, string.Empty);

            StringBuilder result = new StringBuilder();
            int i;
            int len = numbers.Length;

            for (i = 0; i < len; i++)
            {
                // Dashes go before indices 3 and 6, so "123456789" becomes "123-456-789"; shorter
                // input gets fewer dashes and extra digits join the last group.
                if (i == 3 || i == 6)
                {
                    result.Append("-");
                }
                result.Append(numbers[i]);
            }

            return result.ToString();
        }
        /// <summary>
        /// Formats the license key.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static string FormatLicenseKey(string input)
        {
            // No null check here, so a null input makes Regex.Replace throw.
            string numbers = regLicense.Replace(input, string.Empty);

            StringBuilder result = new StringBuilder();
            int i;
            int len = numbers.Length;

            for (i = 0; i < len; i++)
            {
                switch (i)
                {
                    // Dashes before indices 4, 8 and 12 give groups of four, e.g. 16 characters
                    // become "AAAA-BBBB-CCCC-DDDD"; characters past 16 join the last group.
                    case 4:
                    case 8:
                    case 12:
                        result.Append("-");
                        break;

                    default:
                        break;
                }

                result.Append(numbers[i]);
            }

            return result.ToString();
        }
        /// <summary>
        /// Compresses the string.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static string Compress(string input)
        {
            // Encoding.Unicode is UTF-16, so Decompress must decode with the same encoding.
            using (MemoryStream ms = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(input)))
            {
                using (MemoryStream zip = new MemoryStream())
                {
                    using (GZipStream gz = new GZipStream(zip, CompressionMode.Compress))
                    {
                        ms.CopyTo(gz);
                    }
                    // Runs after gz is disposed, which flushes the final GZip data into zip;
                    // MemoryStream.ToArray still works on the closed stream.
                    return Convert.ToBase64String(zip.ToArray());
                }
            }
        }

        /// <summary>
        /// Decompresses the string.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static string Decompress(string input)
        {
            // Input that is not valid Base64 makes FromBase64String throw FormatException.
            using (MemoryStream zip = new MemoryStream(Convert.FromBase64String(input)))
            {
                using (MemoryStream unzip = new MemoryStream())
                {
                    using (GZipStream gz = new GZipStream(zip, CompressionMode.Decompress))
                    {
                        gz.CopyTo(unzip);
                    }
                    // Decodes as UTF-16 to mirror the encoding used in Compress.
                    return System.Text.Encoding.Unicode.GetString(unzip.ToArray());
                }
            }
        }
    }
}

/*
 * Small stand-alone conversions: applicant numbers to applicant types, a Luhn-style digit check,
 * conversion between 9- and 11-character SIN layouts, and a product code and serial read from
 * Capabilities.
 */
using BRINEMEX.Portable.Data;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using System;
using System.Linq;

namespace BRINEMEX.Utilities
{
    public static class Helpers
    {
        /// <summary>
        /// 1 maps to the primary taxpayer and 2 to the secondary; every other number, including 0,
        /// is Employee.
        /// </summary>
        public static ApplicantType ConvertApplicantID(int id)
        {
            var result = ApplicantType.Employee; //Employee/Taxpayer
            switch(id)
            {
                case 1: { result = ApplicantType.PrimaryTaxpayer; break; }
                case 2: { result = ApplicantType.SecondaryTaxpayer; break; }
            }
            return result;
        }
        public static bool ModCheck(int mod, string input)
        {
            if (string.IsNullOrWhiteSpace(input)) { return false; }
            // Digits are summed from the right with every second one doubled and each product
            // reduced to its digit sum, so 7 doubled gives 14 and then 5. The digits 1,8 give 8 +
            // 2 = 10, which passes for mod 10.
            return input.FormatDigits().Reverse().Select((e, i) => (e - '0') * (i % 2 == 0 ? 1 : 2)).Sum(e => (e / 10 + e % 10)) % mod == 0;
        }

        public static string Format9SIN(string sin)
        {
            // Length is counted in characters, not digits, so any 9-character string passes
            // unchanged.
            if (sin == null || (sin.Count() != 9 && sin.Count() != 11)) { return null; }
            if (sin.Count() == 9) { return sin; }
            // Drops the characters at positions 3 and 7, so "123-456-789" becomes "123456789".
            return sin.Substring(0, 3) + sin.Substring(4, 3) + sin.Substring(8, 3);
        }

        public static string Format11SIN(string sin)
        {
            if (sin == null || (sin.Count() != 9 && sin.Count() != 11)) { return null; }
            // "123456789" becomes "123-456-789"; an 11-character input is returned unchanged.
            if (sin.Count() == 9) { return sin.Substring(0, 3) + "-" + sin.Substring(3, 3) + "-" + sin.Substring(6, 3); }
            return sin;
        }

        public static string GetProductVersion(Capabilities capabilities)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // An empty or null product code falls back to "DEM", so the result is "DEM.".
            builder.Append(string.IsNullOrEmpty(capabilities.ProductCode) ? "DEM" : capabilities.ProductCode);
            builder.Append(".");
            return builder.ToString();
        }

        /// <summary>
        /// Returns 0 when the serial is missing or not an integer.
        /// </summary>
        public static int GetProductSerial(Capabilities capabilities)
        {
            if (capabilities.Serial != null)
            {
                int result = 0;
                if (int.TryParse(capabilities.Serial, out result)) { return result; }
            }
            return 0;
        }
    }
}

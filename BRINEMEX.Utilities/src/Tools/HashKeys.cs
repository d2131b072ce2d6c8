/*
 * Provides password salts and salted password hashes, a user-name prefix test, and a reversible
 * packing of three-character form IDs into an int. GenerateSalt produces a base64 string usable as
 * the salt argument of HashPassword. MatchPassword recomputes that hash with the default
 * HashAlgorithm and compares the base64 strings. HashFormID2 packs the character codes of the
 * first three characters one per byte, with the first character lowest. ReverseHashFormID reads
 * those hex byte pairs back into characters, so GetHexValue and GetCharValue act as the
 * per-character tables for the two directions.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace BRINEMEX.Utilities.Tools
{
    public static class HashKeys
    {
        /// <summary>
        /// Fills size random bytes and returns them as base64 of length 4 × ceil(size / 3), so the
        /// default of 50 gives 68 characters. A size of 0 gives an empty string, and a negative
        /// size throws when the array is created.
        /// </summary>
        public static string GenerateSalt(int size = 50)
        {
            RNGCryptoServiceProvider rp = new RNGCryptoServiceProvider();
            byte[] saltBytes = new byte[size];
            rp.GetBytes(saltBytes);
            return Convert.ToBase64String(saltBytes);
        }

        /// <summary>
        /// Hashes the UTF-16 bytes of the salt followed by those of the password, and returns the
        /// digest as base64. The salt is hashed as its text, not as decoded base64 bytes. Any null
        /// argument gives null.
        /// </summary>
        public static string HashPassword(string pass, string salt, HashAlgorithm hash)
        {
            UnicodeEncoding textConverter = new UnicodeEncoding();
            if(pass != null && salt != null && hash != null && textConverter != null)
            {
                // For example, salt "ab" and password "c" give 4 + 2 = 6 bytes, with the password
                // bytes starting at offset 4.
                byte[] bytes = new byte[textConverter.GetByteCount(salt) + textConverter.GetByteCount(pass)];
                textConverter.GetBytes(salt).CopyTo(bytes, 0);
                textConverter.GetBytes(pass).CopyTo(bytes, textConverter.GetByteCount(salt));

                return Convert.ToBase64String(hash.ComputeHash(bytes));
            }

            return null;
        }

        /// <summary>
        /// A match requires the stored hash to have been produced by HashPassword with the same
        /// salt string and the algorithm that HashAlgorithm.Create() returns. The comparison is an
        /// ordinal, case-sensitive string Equals.
        /// </summary>
        public static bool MatchPassword(string pass, string salt, string hash)
        {
            if(pass == null || salt == null || hash == null)
            {
                return false;
            }

            string newHash = HashPassword(pass, salt, HashAlgorithm.Create());
            if(newHash == null)
            {
                return false;
            }

            return newHash.Equals(hash);
        }

        /// <summary>
        /// Performs a case-insensitive prefix test, so "tlr01" matches while "XTEN" does not; null
        /// gives false.
        /// </summary>
        public static bool MatchDomain(string userName)
        {
            if(userName == null)
            {
                return false;
            }

            return userName.StartsWith("TEN", StringComparison.InvariantCultureIgnoreCase) || userName.StartsWith("TLR", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Puts the low 8 bits of each character into consecutive bytes. More than 4 characters
        /// throws IndexOutOfRangeException, and fewer leave zero bytes. BitConverter uses platform
        /// byte order, so on a little-endian machine "A12" yields 0x00323141, the same value
        /// HashFormID2 gives.
        /// </summary>
        public static int HashFormID(string formId)
        {
            byte[] hashBytes = new byte[4];
            int i = 0;
            foreach(char item in formId)
            {
                hashBytes[i++] = (byte)item;
            }

            return BitConverter.ToInt32(hashBytes, 0);
        }

        /// <summary>
        /// Needs at least three characters, otherwise IndexOutOfRangeException is thrown, and only
        /// the first three count. For example, "A12" gives 0x41 + 0x3100 + 0x320000 = 0x323141,
        /// which is 3289409.
        /// </summary>
        public static int HashFormID2(string formId)
        {
            return GetHexValue(formId[0], 0) + GetHexValue(formId[1], 1) + GetHexValue(formId[2], 2);
        }

        /// <summary>
        /// Here value is 16^(2·index) and multiplier is 16^(2·index+1), so each case places the
        /// character's code in byte index. For example, 'K' at index 0 gives 4 × 16 + 11 = 75.
        /// Characters outside 0–9 and A–Z, lowercase included, give 0, and an index above 2 leaves
        /// both factors at 0.
        /// </summary>
        private static int GetHexValue(char c, int index)
        {
            int result = 0;
            int value = 0;
            int multiplier = 0;

            switch(index)
            {
                case 0:
                    value = (int)Math.Pow(16, 0);
                    multiplier = (int)Math.Pow(16, 1);
                    break;
                case 1:
                    value = (int)Math.Pow(16, 2);
                    multiplier = (int)Math.Pow(16, 3);
                    break;
                case 2:
                    value = (int)Math.Pow(16, 4);
                    multiplier = (int)Math.Pow(16, 5);
                    break;
            }

            switch(c)
            {
                case '0':
                    result = 3 * multiplier;
                    break;
                case '1':
                    result = 3 * multiplier + value;
                    break;
                case '2':
                    result = 3 * multiplier + 2 * value;
                    break;
                case '3':
                    result = 3 * multiplier + 3 * value;
                    break;
                case '4':
                    result = 3 * multiplier + 4 * value;
                    break;
                case '5':
                    result = 3 * multiplier + 5 * value;
                    break;
                case '6':
                    result = 3 * multiplier + 6 * value;
                    break;
                case '7':
                    result = 3 * multiplier + 7 * value;
                    break;
                case '8':
                    result = 3 * multiplier + 8 * value;
                    break;
                case '9':
                    result = 3 * multiplier + 9 * value;
                    break;
                case 'A':
                    result = 4 * multiplier + 1 * value;
                    break;
                case 'B':
                    result = 4 * multiplier + 2 * value;
                    break;
                case 'C':
                    result = 4 * multiplier + 3 * value;
                    break;
                case 'D':
                    result = 4 * multiplier + 4 * value;
                    break;
                case 'E':
                    result = 4 * multiplier + 5 * value;
                    break;
                case 'F':
                    result = 4 * multiplier + 6 * value;
                    break;
                case 'G':
                    result = 4 * multiplier + 7 * value;
                    break;
                case 'H':
                    result = 4 * multiplier + 8 * value;
                    break;
                case 'I':
                    result = 4 * multiplier + 9 * value;
                    break;
                case 'J':
                    result = 4 * multiplier + 10 * value;
                    break;
                case 'K':
                    result = 4 * multiplier + 11 * value;
                    break;
                case 'L':
                    result = 4 * multiplier + 12 * value;
                    break;
                case 'M':
                    result = 4 * multiplier + 13 * value;
                    break;
                case 'N':
                    result = 4 * multiplier + 14 * value;
                    break;
                case 'O':
                    result = 4 * multiplier + 15 * value;
                    break;
                case 'P':
                    result = 5 * multiplier;
                    break;
                case 'Q':
                    result = 5 * multiplier + 1 * value;
                    break;
                case 'R':
                    result = 5 * multiplier + 2 * value;
                    break;
                case 'S':
                    result = 5 * multiplier + 3 * value;
                    break;
                case 'T':
                    result = 5 * multiplier + 4 * value;
                    break;
                case 'U':
                    result = 5 * multiplier + 5 * value;
                    break;
                case 'V':
                    result = 5 * multiplier + 6 * value;
                    break;
                case 'W':
                    result = 5 * multiplier + 7 * value;
                    break;
                case 'X':
                    result = 5 * multiplier + 8 * value;
                    break;
                case 'Y':
                    result = 5 * multiplier + 9 * value;
                    break;
                case 'Z':
                    result = 5 * multiplier + 10 * value;
                    break;
            }

            return result;
        }

        /// <summary>
        /// ToString("X") gives uppercase hex without leading zeros, and the substrings assume
        /// exactly six digits. A third character GetHexValue does not know makes the top byte 0 and
        /// the string shorter, so Substring throws. For example, 0x323141 gives "323141", which
        /// splits into "41", "31" and "32" and becomes "A12".
        /// </summary>
        public static string ReverseHashFormID(int hash)
        {
            string hashBits = hash.ToString("X");
            string bit1 = hashBits.Substring(4, 2);
            string bit2 = hashBits.Substring(2, 2);
            string bit3 = hashBits.Substring(0, 2);

            return new string(new char[] { GetCharValue(bit1), GetCharValue(bit2), GetCharValue(bit3) });
        }

        /// <summary>
        /// Takes a two-digit uppercase hex code from the digit and capital-letter ranges and
        /// returns its character; any other pair gives a space.
        /// </summary>
        private static char GetCharValue(string hex)
        {
            char c = ' ';
            switch(hex)
            {
                case "30":
                    c = '0';
                    break;
                case "31":
                    c = '1';
                    break;
                case "32":
                    c = '2';
                    break;
                case "33":
                    c = '3';
                    break;
                case "34":
                    c = '4';
                    break;
                case "35":
                    c = '5';
                    break;
                case "36":
                    c = '6';
                    break;
                case "37":
                    c = '7';
                    break;
                case "38":
                    c = '8';
                    break;
                case "39":
                    c = '9';
                    break;
                case "41":
                    c = 'A';
                    break;
                case "42":
                    c = 'B';
                    break;
                case "43":
                    c = 'C';
                    break;
                case "44":
                    c = 'D';
                    break;
                case "45":
                    c = 'E';
                    break;
                case "46":
                    c = 'F';
                    break;
                case "47":
                    c = 'G';
                    break;
                case "48":
                    c = 'H';
                    break;
                case "49":
                    c = 'I';
                    break;
                case "4A":
                    c = 'J';
                    break;
                case "4B":
                    c = 'K';
                    break;
                case "4C":
                    c = 'L';
                    break;
                case "4D":
                    c = 'M';
                    break;
                case "4E":
                    c = 'N';
                    break;
                case "4F":
                    c = 'O';
                    break;
                case "50":
                    c = 'P';
                    break;
                case "51":
                    c = 'Q';
                    break;
                case "52":
                    c = 'R';
                    break;
                case "53":
                    c = 'S';
                    break;
                case "54":
                    c = 'T';
                    break;
                case "55":
                    c = 'U';
                    break;
                case "56":
                    c = 'V';
                    break;
                case "57":
                    c = 'W';
                    break;
                case "58":
                    c = 'X';
                    break;
                case "59":
                    c = 'Y';
                    break;
                case "5A":
                    c = 'Z';
                    break;
            }
            return c;
        }
    }
}

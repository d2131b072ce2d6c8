/*
 * Turns the outputs of the native gadget.dll into key material. Most paths combine a user or
 * customer info string with the ice string from GetUserIce and hash the pair with HashKeys using
 * SHA256. The result is returned either as a string or copied character by character into a
 * SecureString. Extract15 skips hashing and returns the code-page-adjusted CIN, and Reference
 * wraps SpinInt with an input length check and error mapping.
 */
using Modules.WinContext;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Utilities.Tools;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Modules.WinContext.Secure
{
    public static class UX
    {
        /// <summary>
        /// GetUserIce must fill the buffer before hashing; an empty hash gives an empty
        /// SecureString.
        /// </summary>
        public static SecureString Extract()
        {
            SecureString secureString = new SecureString();

            string strInfo = Gadget.GetUserInfo();
            StringBuilder sbIce = new System.Text.StringBuilder(400);

            Gadget.GetUserIce(sbIce);

            // Perform Hash
            string hash = HashKeys.HashPassword(strInfo, sbIce.ToString(), HashAlgorithm.Create("SHA256"));

            if (hash.Length > 0)
            {
                foreach (var m in hash.ToCharArray())
                {
                    secureString.AppendChar(m);
                }
            }

            return secureString;
        }

        public static SecureString Extract15()
        {
            System.Security.SecureString secureString = new System.Security.SecureString();

            // Get Key 15
            string strCIN = Gadget.GetUserInfo1();
            char[] cinValue = UniExtraxt(strCIN);

            // The check uses the raw CIN's length, while the characters come from the converted
            // array.
            if (strCIN.Length > 0)
            {
                foreach (var m in cinValue)
                {
                    secureString.AppendChar(m);
                }
            }
            return secureString;
        }

        /// <summary>
        /// Under a default code page of 932 to 950, or 1252, the characters are kept as they are.
        /// Otherwise the string is encoded with the default code page and those bytes are decoded
        /// as code page 1252; under code page 1251, for example, each byte becomes the 1252
        /// character with that byte value.
        /// </summary>
        private static char[] UniExtraxt(string sPwd)
        {
            char[] ltrs = new char[400];
            System.Text.Encoding defEnc = System.Text.Encoding.Default;
            System.Text.Encoding IntEnc = System.Text.Encoding.GetEncoding(1252);
            int CodePage = defEnc.CodePage;

            if ((CodePage >= 932 && CodePage < 951) || CodePage == 1252) // unique charactor set
            {
                ltrs = sPwd.ToCharArray();
            }
            else
            {
                using (System.IO.MemoryStream encStream = new System.IO.MemoryStream(defEnc.GetBytes(sPwd)))
                using (System.IO.StreamReader sr = new System.IO.StreamReader(encStream, IntEnc))
                {
                    ltrs = sr.ReadToEnd().ToCharArray();
                }
            }

            return ltrs;
        }
        #region new


        public static string ExtractS()
        {
            return Gadget.GetUserInfo();
        }


        public static string Intract()
        {
            var sbIce = new System.Text.StringBuilder(400);

            Gadget.GetUserIce(sbIce);

            return sbIce.ToString();
        }

        public static string Intracted()
        {
            StringBuilder ice = new System.Text.StringBuilder();
            Gadget.GetUserIceVine(ice);
            return ice.ToString();
        }

        /// <summary>
        /// A blank input falls back to Extract, or to Extract15 when old is true; otherwise the
        /// customer info for InStr is code-page-adjusted and hashed with the ice string.
        /// </summary>
        public static SecureString Retract(string InStr, bool old = false)
        {
            if (string.IsNullOrWhiteSpace(InStr))
            {
                if (!old)
                {
                    return Extract();
                }
                return Extract15();
            }

            SecureString retVal = new SecureString();
            string strCIN = new string(UniExtraxt(Gadget.GetCustInfoM(InStr)));
            StringBuilder sbIce = new System.Text.StringBuilder(400);

            Gadget.GetUserIce(sbIce);

            string sIce = sbIce.ToString();

            // Perform Hash
            string hash = HashKeys.HashPassword(strCIN, sIce, HashAlgorithm.Create("SHA256"));

            if (hash.Length > 0)
            {
                foreach (var m in hash.ToCharArray())
                {
                    retVal.AppendChar(m);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Unlike Retract, a blank input returns an empty string instead of falling back.
        /// </summary>
        public static string RetractS(string InStr)
        {
            if (!string.IsNullOrWhiteSpace(InStr))
            {
                string strCIN = new string(UniExtraxt(Gadget.GetCustInfoM(InStr)));
                StringBuilder sbIce = new System.Text.StringBuilder(400);

                Gadget.GetUserIce(sbIce);

                string sIce = sbIce.ToString();

                // Perform Hash
                return HashKeys.HashPassword(strCIN, sIce, HashAlgorithm.Create("SHA256"));
            }

            return "";
        }

        /// <summary>
        /// The result of the integer lookup is hashed without code-page adjustment.
        /// </summary>
        public static string Retract(int val)
        {
            string strCIN = Gadget.GetCustInfoS(val);
            StringBuilder sbIce = new System.Text.StringBuilder(400);

            Gadget.GetUserIce(sbIce);

            string sIce = sbIce.ToString();

            // Perform Hash
            return HashKeys.HashPassword(strCIN, sIce, HashAlgorithm.Create("SHA256"));
        }
        #endregion
        /// <summary>
        /// k must be exactly 16 characters (Length - 1 equals 15); otherwise ParameterError is
        /// returned with every output at its default. Any exception from the native call is
        /// swallowed, and UnknownError is returned with s taken from whatever the buffer holds.
        /// </summary>
        public static BrinemexErrorCodes Reference(string k, out string s, out int n, short t, out bool f, out bool p, out bool e)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The outputs are set before any return, and n, f, p and e also serve as the initial
            // values passed by reference.
            s = ""; n = 0; f = false; p = false; e = false;

            if (k.Length - 1 != 15)
            {
                return BrinemexErrorCodes.ParameterError;
            }

            BrinemexErrorCodes errorCode = BrinemexErrorCodes.UnknownError;
            try
            {
                // An int with no matching BrinemexErrorCodes member is still returned as that raw
                // value.
                errorCode = (BrinemexErrorCodes)Gadget.SpinInt(k, sb, ref n, t, ref f, ref p, ref e);
            }
            catch
            {
            }

            s = sb.ToString();
            return errorCode;
        }
    }
}

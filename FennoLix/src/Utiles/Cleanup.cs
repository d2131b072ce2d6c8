/*
 * Turns numeric character references for a fixed set of accented Latin letters and the ampersand
 * back into the characters themselves. Any reference not listed is left as it is.
 * Getting.StringBetweenTags calls it as its last step.
 */
namespace FennoLix.Utiles
{
    public static class Cleanup
    {
        public static string ReplaceUnicodeChar(string info)
        {
            // The Contains check skips every replacement pass for text with no reference at all.
            // Each Replace is ordinal and case-sensitive, and a null argument throws here.
            if (info.Contains("&#"))
            {
                info = info.Replace("&#38;", "&");
                info = info.Replace("&#192;", "À");
                info = info.Replace("&#194;", "Â");
                info = info.Replace("&#199;", "Ç");
                info = info.Replace("&#200;", "È");
                info = info.Replace("&#201;", "É");
                info = info.Replace("&#202;", "Ê");
                info = info.Replace("&#203;", "Ë");
                info = info.Replace("&#206;", "Î");
                info = info.Replace("&#207;", "Ï");
                info = info.Replace("&#212;", "Ô");
                info = info.Replace("&#214;", "Ö");
                info = info.Replace("&#217;", "Ù");
                info = info.Replace("&#219;", "Û");
                info = info.Replace("&#220;", "Ü");
                info = info.Replace("&#224;", "à");
                info = info.Replace("&#225;", "á");
                info = info.Replace("&#226;", "â");
                info = info.Replace("&#232;", "è");
                info = info.Replace("&#232;", "è");
                info = info.Replace("&#233;", "é");
                info = info.Replace("&#234;", "ê");
                info = info.Replace("&#235;", "ë");
                info = info.Replace("&#238;", "î");
                info = info.Replace("&#244;", "ô");
                info = info.Replace("&#231;", "ç");
                info = info.Replace("&#239;", "ï");
                info = info.Replace("&#246;", "ö");
                info = info.Replace("&#249;", "ù");
                info = info.Replace("&#251;", "û");
                info = info.Replace("&#252;", "ü");
            }
            // Example: "Cr&#232;me" comes back as "Crème".
            return info;
        }
    }
}

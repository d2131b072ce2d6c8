/*
 * Finds a client's position in a list from search text the user typed. Text shaped like a
 * nine-digit social insurance number is matched exactly against each client's sin with hyphens
 * removed. Any other non-empty text is matched as a case-insensitive prefix of last names. The
 * result is -1 when nothing matches or the text is empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using SynoTec.Kw;

namespace SynoTec.Searching
{
    public static class Searchs
    {
        public static int GetIndexFromSearch(List<Client> liste, string info, ref bool isSin)
        {
            var ssin = new Regex(sin);

            // Example: "123-456-789", "123456789" and "123456-789" all match. "12345678" and "123
            // 456 789" do not, so they fall through to the last-name search.
            if (ssin.IsMatch(info))
            {
                string found = info.Replace("-", "");
                // isSin is only ever set to true here and never reset. The caller must set it to
                // false before the call to tell a SIN search from a name search.
                isSin = true;
                // The comparison is exact and ordinal, so a stored sin that still contains hyphens
                // would not match. FindIndex gives -1 when no client matches.
                return liste.FindIndex(x => x.sin == found);
            }

            else
            {
                if (info != string.Empty)
                {
                    info = SetFormat(info);
                    int index = 0;

                    // The loop returns the first client in list order whose last name starts with
                    // the text, so duplicates after it are never reported.
                    foreach (Client obj in liste)
                    {
                        if (SetFormat(obj.lastname).StartsWith(info))
                        {
                            return index;
                        }
                        index++;
                    }
                }
            }

            return  -1;
        }

        /// <summary>
        /// Puts the search text and each last name through the same byte round trip and
        /// lowercasing, so both sides of the StartsWith comparison are converted alike.
        /// </summary>
        private static string SetFormat(string info)
        {
            return Encoding.UTF8.GetString(Encoding.GetEncoding("ISO-8859-8").GetBytes(info)).ToLower();
        }

        /// <summary>
        /// Anchored at both ends, so it accepts exactly nine digits with an optional hyphen after
        /// the third and the sixth digit, and nothing else.
        /// </summary>
        private static readonly string sin = @"^(\d{3}-?\d{3}-?\d{3})$";
    }
}

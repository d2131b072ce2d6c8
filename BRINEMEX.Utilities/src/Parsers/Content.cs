using System.Text.RegularExpressions;

namespace BRINEMEX.Utilities.Parsers;

    /// <summary>
    /// Provides helpers to clean text content.
    /// </summary>
    public static class Content
    {
        /// <summary>
        /// Cleans the bold element of the string.
        /// </summary>
        /// <param name="input">The original string.</param>
        /// <returns>The string free of the bold element.</returns>
        public static string CleanString(string input)
        {
            string toReturn = input.Trim();
            toReturn = toReturn.Replace("\r\n", "").Replace("\n", "").Replace("\r", "");
            int countOpenBold = new Regex("{b}").Matches(toReturn).Count;
            int countClosebold = new Regex("{/b}").Matches(toReturn).Count;
            while( countOpenBold != countClosebold )
            {
                int index = toReturn.IndexOf("{b}");
                if( index < 0 )
                {
                    toReturn = toReturn.Replace("{b}", "").Replace("{/b}", "");
                    break;
                }
                toReturn = toReturn.Remove(index, 3);
                countOpenBold = new Regex("{b}").Matches(toReturn).Count;
                countClosebold = new Regex("{/b}").Matches(toReturn).Count;
            }
            return toReturn;
        }
    }

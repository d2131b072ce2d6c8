namespace SynoTec.Utiles
{
    /// <summary>
    /// Tools for calculs
    /// </summary>
    public static class Calculs
    {
        /// <summary>
        /// Return the string to the int value
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static int StringToInt(string val)
        {
            // Text that does not parse, including null, gives 0.
            int value;
            int.TryParse(val, out value);
            return value;
        }

        /// <summary>
        /// Return the string to the double value
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static double StringToDouble(string val)
        {
            // Text that does not parse gives 0, and the current culture decides the decimal
            // separator.
            double value;
            double.TryParse(val, out value);
            return value;
        }
        
        /// <summary>
        /// return the sum of 2 strings as a string
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        public static string SumValueFromString(string val1, string val2)
        {
            // Bad text counts as 0, so "12.5" plus "abc" gives "12.50".
            double sum = StringToDouble(val1) + StringToDouble(val2);
            return sum.ToString("F2");
        }
    }
}

using System;
using System.Reflection;

namespace BRINEMEX.Utilities
{
    /// <summary>
    /// Assembly helper.
    /// </summary>
    public static class AssemblyHelper
    {
        /// <summary>
        /// Gets the Title of an Assembly.
        /// </summary>
        /// <returns>The Title of the assembly.</returns>
        /// <param name="assembly">Assembly to use.</param>
        public static string GetTitle(Assembly assembly)
        {
            if (assembly != null)
            {
                // Get all attributes in the assembly
                object[] attribs = assembly.GetCustomAttributes(false);
                // Loop thru to find AssemblyTitle
                if (attribs != null)
                {
                    for (int i = 0; i < attribs.Length; ++i)
                    {
                        if (attribs[i] is AssemblyTitleAttribute)
                        {
                            string title = ((AssemblyTitleAttribute)(attribs[i])).Title;
                            if (!String.IsNullOrEmpty(title)) return title;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the version of an Assembly.
        /// </summary>
        /// <returns>The version.</returns>
        /// <param name="assembly">Effective assembly.</param>
        public static Version GetVersion(Assembly assembly)
        {
            if (assembly != null) return assembly.GetName().Version;
            return null;
        }
    }
}

/*
 * Holds a replaceable delegate returning a random file name with the given extension.
 */
using System;
using System.IO;

namespace Modules.T2.Conversions.AFR.Helpers
{
    public static class FileNameGenerator
    {
        public static Func<string, string> NewRandomFileName = (ext) => Path.ChangeExtension(Path.GetRandomFileName(), ext);
    }
}

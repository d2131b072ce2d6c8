/*
 * Reads the whole underlying stream of a file provider into a string.
 */
using System;
using System.IO;
using System.Text;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEXWrapperLibrary.Extensions
{
    public static class IFileProviderExExtensions
    {
        public static string SerializeToString(this IFileProviderEx source, string sourceName)
        {
            string result = null;
            if(source?.UnderlyingStream != null)
            {
                using (var memStream = new MemoryStream())
                {
                    // Copying starts at the stream's current position and leaves the stream at its
                    // end; the stream is not rewound.
                    source.UnderlyingStream.CopyTo(memStream);
                    var bytes = memStream.ToArray();
                    // The "[TDFT1]" source is always decoded as UTF-8; every other source uses the
                    // provider's own encoding.
                    if(sourceName == "[TDFT1]")
                    {
                        result = Encoding.UTF8.GetString(bytes);
                    }
                    else
                    {
                        result = source.UnderlyingStreamEncoding.GetString(bytes);
                    }
                }
            }
            return result;
        }
    }
}

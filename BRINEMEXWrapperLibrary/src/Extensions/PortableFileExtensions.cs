/*
 * Writes a portable file's decoded bytes to a temporary file and copies that file to a chosen
 * destination.
 */
using System.IO;
using BRINEMEX.IO.Tools;

namespace BRINEMEXWrapperLibrary.Extensions
{
    public static class PortableFileExtensions
    {
        public static TemporaryFile WriteToTemporaryFile(this PortableFile portableFile, 
            string @extension = null)
        {
            TemporaryFile result = null;
            if(portableFile != null)
            {
                // The decoded content is held in memory in full before it is written out.
                using (var input = new MemoryStream(portableFile.GetDecodedBytes()))
                {
                    result = TemporaryFile.WriteToTemporaryFile(input, extension);
                }
            }
            return result;
        }

        public static bool WriteTo(this PortableFile portableFile, 
            FileInfo fileInfo, bool overwrite = false)
        {
            bool written = false;
            if(portableFile != null && fileInfo != null)
            {
                fileInfo.Directory?.Create();
                // The temporary file takes the target's extension and is disposed after the copy.
                // If the target exists and overwrite is false, or any copy error occurs, the
                // result is false through PersistTo.
                using (var tempFile = portableFile.WriteToTemporaryFile(fileInfo.Extension))
                {
                    written = tempFile.PersistTo(fileInfo, overwrite);
                }
            }
            return written;
        }
    }
}

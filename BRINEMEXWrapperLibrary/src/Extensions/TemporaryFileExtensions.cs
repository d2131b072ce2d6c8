/*
 * Copies a temporary file to a target path and reports whether the target exists afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using BRINEMEX.IO.Tools;

namespace BRINEMEXWrapperLibrary.Extensions
{
    public static class TemporaryFileExtensions
    {
        public static bool PersistTo(this TemporaryFile temporaryFile, FileInfo fileInfo, 
            bool overwrite = false)
        {
            bool persisted = false;
            try
            {
                fileInfo.Directory.Create();
                File.Copy(temporaryFile.FilePath, fileInfo.FullName, overwrite);
                persisted = File.Exists(fileInfo.FullName);
            }
            catch (Exception ex)
            {
                // Any failure, such as an existing target with overwrite false or a missing
                // source, is written to Trace and reported as false.
                Trace.WriteLine(ex);
            }
            return persisted;
        }
    }
}

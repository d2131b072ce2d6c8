using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using Ionic.Zip;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Utilities.Parsers;
using BRINEMEX.Utilities.Tools;
using Modules.WinContext.Secure;

namespace Modules.WinContext
{
    /// <summary>
    /// The product's return files. A return is a zip archive: the filing ("brinemex.bin") and its
    /// snapshots ("snpsht_{id}_{date}") are encrypted entries; the permanent file's archive comment
    /// is a plain header "BRINEMEX-WIN|type|year|version|serial", so its kind and year are known
    /// without the password. The permanent file's extension names its year (".u24" for 2024); the
    /// working copy in the temp folder ends in ".tmp".
    /// </summary>
    public static class FileHelper
    {
        private const string HeaderTag = "BRINEMEX-WIN";
        private const string SnapshotPrefix = "snpsht_";
        private const string SnapshotDateFormat = "yyyyMMddHHmmssfff";

        #region folders and names
        public static string GetDocumentsFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        public static string GetTempFolder()
        {
            return string.IsNullOrEmpty(ConfigValues.Instance.TempPath) ? Path.GetTempPath() : ConfigValues.Instance.TempPath;
        }

        public static string SuggestFileExtension(short taxYear)
        {
            return ".u" + (taxYear % 100).ToString("00", CultureInfo.InvariantCulture);
        }

        public static string SuggestTempExtension()
        {
            return ".tmp";
        }

        /// <summary>
        /// The year the file's extension names, or null when the extension names none.
        /// </summary>
        public static short? DetectYear(string filePath)
        {
            string ext = Path.GetExtension(filePath ?? "");
            if (ext.Length == 4 && ext.StartsWith(".u", StringComparison.OrdinalIgnoreCase)
                && short.TryParse(ext.Substring(2), NumberStyles.None, CultureInfo.InvariantCulture, out short yy))
            {
                return (short)(2000 + yy);
            }
            return null;
        }

        public static string BuildFileName(Guid snapshotID, DateTime dateStamp)
        {
            return SnapshotPrefix + snapshotID.ToString() + "_" + dateStamp.ToString(SnapshotDateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads the id and date back from a snapshot entry name; a malformed name throws.
        /// </summary>
        public static void FromFileName(string fileName, out Guid snapshotID, out DateTime dateStamp)
        {
            string[] parts = fileName.Split('_');
            if (parts.Length != 3 || parts[0] + "_" != SnapshotPrefix) throw new FormatException(fileName);
            snapshotID = Guid.Parse(parts[1]);
            dateStamp = DateTime.ParseExact(parts[2], SnapshotDateFormat, CultureInfo.InvariantCulture);
        }
        #endregion

        #region format detection
        /// <summary>
        /// True for a return archive of this product, with the tax type and year of its header.
        /// </summary>
        public static bool IsNxFile(string filePath, out TaxTypeEnum taxType, out short taxYear)
        {
            taxType = default(TaxTypeEnum);
            taxYear = 0;
            try
            {
                if (!File.Exists(filePath) || !ZipFile.IsZipFile(filePath)) return false;
                using (ZipFile zip = ZipFile.Read(filePath))
                {
                    return ReadHeader(zip.Comment, out taxType, out taxYear);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsNxFile(Stream stream, out TaxTypeEnum taxType, out short taxYear)
        {
            taxType = default(TaxTypeEnum);
            taxYear = 0;
            if (stream == null) return false;
            using (new StreamBookmark(stream, 0L))
            {
                try
                {
                    using (ZipFile zip = ZipFile.Read(stream))
                    {
                        return ReadHeader(zip.Comment, out taxType, out taxYear);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// A file that is not a zip archive: the product's earlier file format.
        /// </summary>
        public static bool IsLegacyFile(string filePath)
        {
            return !ZipFile.IsZipFile(filePath);
        }

        private static bool ReadHeader(string comment, out TaxTypeEnum taxType, out short taxYear)
        {
            taxType = default(TaxTypeEnum);
            taxYear = 0;
            string[] parts = (comment ?? "").Split('|');
            return parts.Length >= 3 && parts[0] == HeaderTag
                && Enum.TryParse(parts[1], true, out taxType)
                && short.TryParse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture, out taxYear);
        }

        private static string BuildHeader(string taxType, short taxYear, string version, int serial)
        {
            return string.Join("|", HeaderTag, taxType, taxYear.ToString(CultureInfo.InvariantCulture), version, serial.ToString(CultureInfo.InvariantCulture));
        }
        #endregion

        #region archive options
        /// <summary>
        /// Filings from 2016 on: AES-256, under the user's password or, with none, the built-in key.
        /// </summary>
        public static void SetZipOptions(ZipFile zip, SecureString userPass)
        {
            string pwd = userPass.FromSecure();
            zip.Password = string.IsNullOrWhiteSpace(pwd) ? UX.Extract().FromSecure() : pwd;
            zip.Encryption = EncryptionAlgorithm.WinZipAes256;
        }

        /// <summary>
        /// Filings up to 2015: the older zip encryption, under the user's password or the key 15.
        /// </summary>
        public static void SetZipOptions_2015(ZipFile zip, SecureString userPass)
        {
            string pwd = userPass.FromSecure();
            zip.Password = string.IsNullOrWhiteSpace(pwd) ? UX.Extract15().FromSecure() : pwd;
            zip.Encryption = EncryptionAlgorithm.PkzipWeak;
        }
        #endregion

        #region temporary, permanent and recovery files
        /// <summary>
        /// The working copy of a permanent file, writable whatever the original's attributes.
        /// </summary>
        public static void CreateTemporaryFile(string tmpFileName, string permFileName)
        {
            File.Copy(permFileName, tmpFileName, true);
            File.SetAttributes(tmpFileName, FileAttributes.Normal);
        }

        public static void CreateTemporaryFile(string tmpFileName, ZipFile tmpFile)
        {
            tmpFile.Save(tmpFileName);
        }

        /// <summary>
        /// Writes the working archive as a permanent file, under the header the working archive
        /// carries (it is a copy of a permanent file) or else the product's own type and year.
        /// </summary>
        public static void CreatePermanentFile(string permFileName, Stream tmpStream, string version, int serial)
        {
            WritePermanentFile(permFileName, tmpStream, version, serial, null, 0);
        }

        public static void CreatePermanentFile(string permFileName, Stream tmpStream, string version, int serial, string taxType, short taxYear)
        {
            WritePermanentFile(permFileName, tmpStream, version, serial, taxType, taxYear);
        }

        /// <summary>
        /// Replaces an existing permanent file's content, keeping the tax type and year of its
        /// header.
        /// </summary>
        public static void UpdatePermanentFile(string permFileName, Stream tmpStream, string version, int serial)
        {
            string taxType = null;
            short taxYear = 0;
            if (IsNxFile(permFileName, out TaxTypeEnum type, out short year))
            {
                taxType = type.ToString();
                taxYear = year;
            }
            WritePermanentFile(permFileName, tmpStream, version, serial, taxType, taxYear);
        }

        private static void WritePermanentFile(string permFileName, Stream tmpStream, string version, int serial, string taxType, short taxYear)
        {
            tmpStream.Seek(0, SeekOrigin.Begin);
            using (ZipFile zip = ZipFile.Read(tmpStream))
            {
                if (taxType == null)
                {
                    if (ReadHeader(zip.Comment, out TaxTypeEnum type, out short year))
                    {
                        taxType = type.ToString();
                        taxYear = year;
                    }
                    else
                    {
                        taxType = ConfigValues.Instance.TaxType.ToString();
                        taxYear = ConfigValues.Instance.TaxYear;
                    }
                }
                zip.Comment = BuildHeader(taxType, taxYear, version, serial);
                // Unchanged entries are copied as they are, still encrypted.
                zip.Save(permFileName);
            }
        }

        /// <summary>
        /// When the working archive cannot be saved, its filing and the entries that can still be
        /// read go to a new working archive in the temp folder. Gives its name, or null.
        /// </summary>
        public static string CreateRecoveryFile(ZipFile tmpFile, MemoryStream filing, SecureString userPass, string tmpFileName)
        {
            string newFileName = Path.Combine(GetTempFolder(), Path.GetFileNameWithoutExtension(tmpFileName) + "$" + Path.GetRandomFileName() + SuggestTempExtension());
            try
            {
                using (ZipFile recovery = new ZipFile())
                {
                    SetZipOptions(recovery, userPass);
                    foreach (ZipEntry entry in tmpFile.Entries.Where(e => e.FileName != "brinemex.bin").ToList())
                    {
                        try
                        {
                            var copy = new MemoryStream();
                            entry.Extract(copy);
                            recovery.AddEntry(entry.FileName, copy.ToArray());
                        }
                        catch (Exception) { }
                    }
                    recovery.AddEntry("brinemex.bin", filing.ToArray());
                    recovery.Comment = tmpFile.Comment;
                    recovery.Save(newFileName);
                }
                return newFileName;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion
    }
}

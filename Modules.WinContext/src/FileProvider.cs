/*
 * Keeps a tax filing in a password-protected zip archive in a temporary folder and copies it to a
 * permanent file on save. Constructors choose the temporary and permanent paths, pick zip options
 * by tax year, and keep both files open exclusively. LoadFile reads the filing XML from the
 * "brinemex.bin" entry. PersistFiling writes edits back into that entry, and the SavePermanentFile
 * overloads build the permanent file from the temporary archive. Each rewrite of the archive
 * closes tmpStream, saves by path and reopens the stream. providerLock guards the streams and XML,
 * and lockDirty guards the two dirty flags.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Security;
using System.Xml;
using System;
using System.Threading;

using Ionic.Zip;

using BRINEMEX.Utilities;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Domain;

using Modules.WinContext.Secure;

namespace Modules.WinContext
{
   public class FileProvider : IFileProvider, IDisposable
   {
      #region members
      /// <summary>
      /// Cache of snapshot entries found in the archive. An empty list means not yet scanned, so
      /// reads scan the archive again.
      /// </summary>
      private readonly List<ISnapshotData> lstSnapShots = new List<ISnapshotData>();
      /// <summary>
      /// Replaced in each constructor by FileHelper.SuggestFileExtension(TaxYear); used to
      /// recognise permanent files and to build the "$" collision names.
      /// </summary>
      private string defaultExt = ".uXX";
      private SecureString userPassword;
      /// <summary>
      /// Exclusive handle on the temporary archive. Every method that rewrites the archive disposes
      /// it first and reopens it with InitTempFile afterwards.
      /// </summary>
      private FileStream tmpStream;
      /// <summary>
      /// Exclusive handle on the permanent file. It stays null when there is no permanent path or
      /// the file is read-only.
      /// </summary>
      private FileStream permStream;
      /// <summary>
      /// Exposed to callers through XmlLock; the methods in this class lock with providerLock
      /// instead.
      /// </summary>
      private readonly ReaderWriterLockSlim xmlLock = new ReaderWriterLockSlim();
      private readonly ReaderWriterLockSlim providerLock = new ReaderWriterLockSlim();
      /// <summary>
      /// Applies the tax-year-specific encryption settings and password to a ZipFile; chosen once
      /// in Init.
      /// </summary>
      private SetZipOptions setZip;
      /// <summary>
      /// isDirty means there are changes not yet saved to the permanent file. tempDirty means the
      /// XML has changes not yet written into the temporary archive.
      /// </summary>
      private volatile bool isDirty;
      private volatile bool tempDirty;

      private delegate void SetZipOptions(ZipFile zip, SecureString userPass);

      public TaxTypeEnum TaxType { get; protected set; }
      public short TaxYear { get; protected set; }
      public Guid FilingID { get; protected set; }
      public string FileSchema { get; protected set; }
      public string ZipFileName { get; set; }
      public string PermFileName { get; set; }
      public bool HasPermanentFile { get; set; }
      public string ProductVersion { get; private set; }
      public int ProductSerial { get; private set; }
      public XDocument FilingXML { get; protected set; }
      public ReaderWriterLockSlim XmlLock { get { return xmlLock; } }
      #endregion

      #region constructors
      /// <summary>
      /// Opens a permanent file by working on a temporary copy, or reopens a ".tmp" archive
      /// directly. Example: "D:\Docs\a.u16" with nothing in the temp folder gets the working file
      /// "&lt;temp&gt;\a.u16.tmp".
      /// </summary>
      public FileProvider(short taxYear, string fileName, string version, int serial, SecureString passwrd = null)
      {
         string permanentPath = FileHelper.GetDocumentsFolder();
         string temporaryPath = FileHelper.GetTempFolder();

         providerLock.EnterWriteLock();
         try {
            ProductVersion = version;
            ProductSerial = serial;
            userPassword = passwrd;

            TaxYear = taxYear;
            defaultExt = FileHelper.SuggestFileExtension(TaxYear);
            
            ZipFileName = fileName;

            // A name with the year's extension, and not a temp-extension name, is a permanent
            // file: it must exist and must not be in the legacy format.
            if (!fileName.Contains(FileHelper.SuggestTempExtension()) && fileName.EndsWith(defaultExt, StringComparison.OrdinalIgnoreCase)) {
               if (!File.Exists(fileName)) {
                  throw new Exception(Resolver.Get("ErrorStrings.InvalidFile"));
               }

               else if (FileHelper.IsLegacyFile(fileName)) {
                  throw new Exception(Resolver.Get("Strings.OldFormatTaxFile"));
               }

               HasPermanentFile = true;
               PermFileName = fileName;

               ZipFileName = fileName.Replace(Path.GetDirectoryName(fileName), temporaryPath) + ".tmp";
               // On a collision, "$" goes before the extension, so "<temp>\a.u16.tmp" becomes
               // "<temp>\a$.u16.tmp", then "<temp>\a$$.u16.tmp", until the name is free.
               while (File.Exists(ZipFileName)) {
                  string fileExt = fileName.Substring(fileName.Length - defaultExt.Length);
                  string modifier = "$" + fileExt;
                  ZipFileName = ZipFileName.Replace(fileExt, modifier);
               };

               FileHelper.CreateTemporaryFile(ZipFileName, fileName);
            }
            else if (fileName.EndsWith(".tmp")) {
               // A ".tmp" input is treated as a recovered working file, and its permanent name is
               // derived in the documents folder.
               PermFileName = Path.Combine(permanentPath, Path.GetFileName(fileName).TrimEnd(".tmp".ToCharArray()));
               HasPermanentFile = true;
            }

            try
            {
               // Init must run first because InitTempFile calls setZip when it has to create a new
               // archive.
               Init();
               InitTempFile(ZipFileName);
               InitPermFile(PermFileName);
            }
            catch (Exception ex)
            {
               ExceptionReporter.ReportException(ExceptionLevel.Diagnostic, ex, true);
               // Clearing ZipFileName makes Dispose skip deleting the temporary file.
               ZipFileName = "";
               throw new Exception(Resolver.Get("BRINEMEX.Resources.Strings.FileNotValid"));
            }
         }
         finally
         {
            providerLock.ExitWriteLock();
         }
      }

      public FileProvider(string fileName, string version, int serial, SecureString passwrd = null)
         : this(ConfigValues.Instance.TaxYear, fileName, version, serial, passwrd) { }

      /// <summary>
      /// Creates a provider for a new filing. The password stays null, and the working archive goes
      /// in ConfigValues.TempPath; when that name is taken, random names are tried until one is
      /// free.
      /// </summary>
      public FileProvider(string version, int serial, string newFileName)
      {
         providerLock.EnterWriteLock();
         try
         {
            ProductVersion = version;
            ProductSerial = serial;
            TaxYear = ConfigValues.Instance.TaxYear;
            defaultExt = FileHelper.SuggestFileExtension(TaxYear);
            PermFileName = newFileName;

            ZipFileName = (Path.Combine(ConfigValues.Instance.TempPath, Path.GetFileName(newFileName)) + ".tmp");
            while (File.Exists(ZipFileName))
            {
               ZipFileName = Path.Combine(ConfigValues.Instance.TempPath, Path.GetRandomFileName()) + ".tmp";
            };

            Init();
            InitTempFile(ZipFileName);
            InitPermFile(PermFileName);
         }
         finally
         {
            providerLock.ExitWriteLock();
         }
      }
      #endregion

      private void Init()
      {
         // Tax years up to 2015 use the older zip settings. Every archive read and write in this
         // class goes through setZip.
         setZip = TaxYear <= 2015 ? FileHelper.SetZipOptions_2015 : FileHelper.SetZipOptions;
      }

      private void InitTempFile(string fileName)
      {
         // The caller must hold the write lock, because the call replaces tmpStream.
         if (!providerLock.IsWriteLockHeld) throw new InvalidOperationException();

         if (!string.IsNullOrWhiteSpace(fileName)) {
            if (!File.Exists(fileName)) {
               using (var tmpFile = new ZipFile()) {
                  setZip(tmpFile, userPassword);
                  FileHelper.CreateTemporaryFile(fileName, tmpFile);
               }
            }
            // FileShare.None keeps other openers out while the provider is alive.
            tmpStream = File.Open(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
         }
      }

      private void InitPermFile(string fileName)
      {
         if (!providerLock.IsWriteLockHeld) throw new InvalidOperationException();

         if (!string.IsNullOrWhiteSpace(fileName)) {
            FileInfo permFileInfo = new FileInfo(fileName);
            // A read-only permanent file is not opened, so permStream stays null; Dispose and the
            // save methods check for null.
            if (!permFileInfo.IsReadOnly) {
               permStream = File.Open(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
         }
      }

      public SecureString GetUserInfo()
      {
         return userPassword;
      }

      #region File Information
      /// <summary>
      /// Builds a name from the applicant whose id is 1, adds a family suffix when there is more
      /// than one applicant, and adds the configured tax year. Example: two applicants give name +
      /// family suffix + tax suffix + year.
      /// </summary>
      public string SuggestFileName()
      {
         string fileName = "";
         providerLock.EnterReadLock();
         try {
            int n = 0;
            foreach (XElement xApplicant in FilingXML.Element("Filing").Descendants("Applicant")) {
               string xAppID = xApplicant.Attribute("id").Value;
               // short.Parse throws on an id that is not numeric.
               if (short.Parse(xAppID) == 1) {
                  fileName = xApplicant.Attribute("name") == null ? "" : xApplicant.Attribute("name").Value;
               }
               n++;
            }
            if (n > 1) fileName += Resolver.Get("Strings.SuggestNameFamily");
            fileName += Resolver.Get("Strings.SuggestNameTax") + ConfigValues.Instance.TaxYear.ToString();
         }
         finally {
            providerLock.ExitReadLock();
         }
         return fileName;
      }

      public bool SetUserPassword(string newPassword)
      {

         // The converted password is stored before it is tested, so it stays in place even when
         // the test fails.
         userPassword = UX.Retract(newPassword, TaxYear <= 2015);

         bool isValid = false;
         providerLock.EnterReadLock();
         try {
            tmpStream.Seek(0, SeekOrigin.Begin);
            using (ZipFile tmpFile = ZipFile.Read(tmpStream)) {
               setZip(tmpFile, userPassword);
               try {
                  // The password counts as valid when the first entry can be opened for reading.
                  // An empty archive or a wrong password ends in the catch, and isValid stays
                  // false.
                  using (var readStream = tmpFile.Entries.First().OpenReader()) isValid = true;
               }
               catch { }
            }
         }
         finally {
            providerLock.ExitReadLock();
         }
         // A failed check disposes the whole provider: streams are closed, the cache and XML are
         // cleared, and the temporary file is deleted.
         if (!isValid) Dispose();
         return isValid;
      }

      /// <summary>
      /// Re-encrypts the archive under a new password by reading each entry with the old settings
      /// and saving a new archive over the same path.
      /// </summary>
      public void ChangeUserPassword(string setNew)
      {
         SecureString newpassword = UX.Retract(setNew, TaxYear <= 2015);
         if (!Equals(userPassword, newpassword)) {
            providerLock.EnterWriteLock();
            try {
               // Blank input becomes null, so the provider afterwards has no password.
               setNew = string.IsNullOrWhiteSpace(setNew) ? null : setNew;
               using (ZipFile newzip = new ZipFile()) {
                  List<MemoryStream> copiedStreams = new List<MemoryStream>();

                  setZip(newzip, newpassword);

                  // The exclusive handle must be released before the archive can be read and
                  // overwritten by path.
                  tmpStream.Dispose();
                  using (ZipFile oldzip = ZipFile.Read(ZipFileName)) {
                     setZip(oldzip, userPassword);

                     foreach (ZipEntry zEntry in oldzip.Entries) {
                        using (Stream inStream = zEntry.OpenReader()) {
                           MemoryStream outStream = new MemoryStream();
                           // The memory streams are kept until newzip.Save, because DotNetZip
                           // reads entry sources only when saving.
                           copiedStreams.Add(outStream);
                           inStream.CopyTo(outStream);
                           outStream.Seek(0, SeekOrigin.Begin);
                           newzip.AddEntry(zEntry.FileName, outStream);
                        }
                     }
                  }
                  newzip.Save(ZipFileName);
                  foreach (var s in copiedStreams) s.Dispose();
               }
               userPassword = setNew == null ? null : newpassword;
               InitTempFile(this.ZipFileName);
            }
            finally {
               providerLock.ExitWriteLock();
            }
         }
      }

      /// <summary>
      /// Moves an archive that only opens with the 2015 settings and no password onto the current
      /// settings and current password. The password is then cleared, and the permanent file is
      /// saved if there is one.
      /// </summary>
      public void ReplaceOldPassword()
      {
         providerLock.EnterWriteLock();
         try {
            using (ZipFile newzip = new ZipFile()) {
               List<MemoryStream> copiedStreams = new List<MemoryStream>();

               setZip(newzip, userPassword);

               tmpStream.Dispose();
               using (ZipFile oldzip = ZipFile.Read(ZipFileName)) {
                  // Entries are read with the 2015 options and no password, whatever the current
                  // tax year.
                  FileHelper.SetZipOptions_2015(oldzip, null);

                  foreach (ZipEntry zEntry in oldzip.Entries) {
                     using (Stream inStream = zEntry.OpenReader()) {
                        MemoryStream outStream = new MemoryStream();
                        copiedStreams.Add(outStream);
                        inStream.CopyTo(outStream);
                        outStream.Seek(0, SeekOrigin.Begin);
                        newzip.AddEntry(zEntry.FileName, outStream);
                     }
                  }
               }
               newzip.Save(ZipFileName);
               foreach (var s in copiedStreams) s.Dispose();
            }
            userPassword = null;
            InitTempFile(this.ZipFileName);
         }
         finally {
            providerLock.ExitWriteLock();
         }

         // This runs after the write lock is released, because SavePermanentFile takes the lock
         // itself.
         if (HasPermanentFile) {
            SavePermanentFile();
         }
      }
      #endregion

      #region persistence methods
      /// <summary>
      /// Reads the filing from the temporary archive
      /// </summary>
      public BrinemexErrorCodes LoadFile()
      {
         // Status values: OK; IncorrectPassword; FilingHasOldPassword when only the 2015 fallback
         // opened the filing; FilingIsEmpty when the entry is missing or any other error occurs.
         BrinemexErrorCodes status = BrinemexErrorCodes.OK;
         providerLock.EnterReadLock();
         try {
            tmpStream.Seek(0, SeekOrigin.Begin);
            using (ZipFile tmpFile = Ionic.Zip.ZipFile.Read(tmpStream)) {
               setZip(tmpFile, userPassword);
               ZipEntry tmp;
               tmp = tmpFile["brinemex.bin"];
               if (tmp != null) try {
                     using (Stream tmpStr = tmp.OpenReader()) {
                        FilingXML = XDocument.Load(tmpStr);
                     }
                  }
                  catch (Exception ex) {
                     if (!(ex is BadPasswordException)) {
                        // Errors other than a bad password reach the outer catch, which clears
                        // FilingXML and reports FilingIsEmpty.
                        throw ex;
                     }
                     status = BrinemexErrorCodes.IncorrectPassword;
                     // The fallback runs only with no password and a tax year after 2015, and
                     // retries the entry with the 2015 settings.
                     if (userPassword == null && TaxYear > 2015) {
                        //try open the file with the old password for a TY < 2016
                        FileHelper.SetZipOptions_2015(tmpFile, null);
                        try {
                           using (Stream tmpStr = tmp.OpenReader()) {
                              FilingXML = XDocument.Load(tmpStr);
                              status = BrinemexErrorCodes.FilingHasOldPassword;
                           }
                        }
                        catch (Exception ex2) {
                           if (!(ex2 is BadPasswordException)) {
                              throw ex2;
                           }
                        }
                     }
                  }
            }

            // FilingXML stays null when "brinemex.bin" is missing or could not be read, and the result
            // then reports FilingIsEmpty, or IncorrectPassword when the password did not open it.
            if (FilingXML != null) {
               this.FilingID = Guid.Parse(FilingXML.Element("Filing").Attribute("id").Value);

               var year = Int16.Parse(FilingXML.Element("Filing").Attribute("year").Value);
               // Only a filing exactly one year older is moved forward. Example: TaxYear 2017 with
               // year="2016" becomes 2017, while year="2015" is left unchanged.
               if (this.TaxYear != year && year == TaxYear - 1) {
                  FilingXML.Element("Filing").Attribute("year").Value = TaxYear.ToString();
               }

               this.TaxType = (TaxTypeEnum)Enum.Parse(typeof(TaxTypeEnum), FilingXML.Element("Filing").Attribute("type").Value);
            }
            else if (status != BrinemexErrorCodes.IncorrectPassword)
               status = BrinemexErrorCodes.FilingIsEmpty;
         }
         catch (Exception) {
            FilingXML = null;
            status = BrinemexErrorCodes.FilingIsEmpty;
         }
         finally {
            providerLock.ExitReadLock();
         }
         return status;
      }

      /// <summary>
      /// Guid.Empty is ignored. Only tempDirty is set, so the change reaches the archive on the
      /// next PersistFiling but does not mark the permanent file unsaved.
      /// </summary>
      public void UpdateFilingID(Guid newID)
      {
         if (newID != Guid.Empty) {
            FilingID = newID;
            FilingXML.Element("Filing").SetAttributeValue("id", newID);
            lock (lockDirty) {
               tempDirty = true;
            }
         }
      }

      /// <summary>
      /// Replaces the filing, reads its id, year and type back, and writes it into the temporary
      /// archive at once. The XML must carry those attributes, or RefreshFilingInfo throws.
      /// </summary>
      public void LoadFileFromXml(XDocument xml)
      {
         providerLock.EnterWriteLock();
         try {
            FilingXML = xml;
         }
         finally {
            providerLock.ExitWriteLock();
         }
         RefreshFilingInfo();
         lock (lockDirty) {
            tempDirty = true;
         }
         PersistFiling();
      }

      public void RefreshFilingInfo()
      {
         providerLock.EnterReadLock();
         try {
            this.FilingID = Guid.Parse(FilingXML.Element("Filing").Attribute("id").Value);
            // Unlike LoadFile, this overwrites TaxYear from the XML. setZip is not chosen again.
            this.TaxYear = Int16.Parse(FilingXML.Element("Filing").Attribute("year").Value);
            this.TaxType = (TaxTypeEnum)Enum.Parse(typeof(TaxTypeEnum), FilingXML.Element("Filing").Attribute("type").Value);
         }
         finally {
            providerLock.ExitReadLock();
         }
      }

      /// <summary>
      /// Persists the filing 
      /// </summary>
      public void PersistFiling()
      {
         // Does nothing unless tempDirty is set. lockDirty is held for the whole write, and the
         // nested lock on it below re-enters the same monitor.
         lock (lockDirty) {
            if (tempDirty) {
               providerLock.EnterWriteLock();
               try {
                  using (MemoryStream memory = new MemoryStream()) {

                     XElement uFilingElement = FilingXML.Element("Filing");
                     // Each write stamps the current time, and adds a default version when the
                     // attribute is missing.
                     uFilingElement.SetAttributeValue("ts", DateTime.Now);
                     if (uFilingElement.Attribute("version") == null) uFilingElement.SetAttributeValue("version", "17.0.0.1");

                     FilingXML.Save(memory);
                     memory.Seek(0, SeekOrigin.Begin);

                     tmpStream.Dispose();
                     Exception saveError = null;
                     using (ZipFile tmpFile = ZipFile.Read(ZipFileName)) {
                        setZip(tmpFile, userPassword);
                        if (tmpFile.ContainsEntry("brinemex.bin")) {
                           tmpFile.UpdateEntry("brinemex.bin", memory);
                        }
                        else {
                           tmpFile.AddEntry("brinemex.bin", memory);
                        }

                        try {
                           tmpFile.Save(ZipFileName);
                           lock (lockDirty) {
                              tempDirty = false;
                           }
                        }
                        catch (Exception ex) {
                           // If the save fails, a recovery file is tried. On success the failed
                           // archive is deleted and ZipFileName points at the recovery file, while
                           // tempDirty stays true. Otherwise the error is kept.
                           string newfn = FileHelper.CreateRecoveryFile(tmpFile, memory, userPassword, ZipFileName);
                           if (newfn != null) {
                              // The zip is disposed here so that its handle is released before the
                              // file is deleted.
                              tmpFile.Dispose();
                              File.Delete(ZipFileName);
                              ZipFileName = newfn;
                           }
                           else {
                              saveError = ex;
                           }
                        }
                     }
                     // The temporary stream is reopened before any error is rethrown, so tmpStream
                     // is usable either way.
                     InitTempFile(ZipFileName);
                     if (saveError != null) throw saveError;
                  }
               }
               finally {
                  providerLock.ExitWriteLock();
               }
            }
         }
      }

      /// <summary>
      /// Persists the filing is disposed and saved to a new file
      /// </summary>
      public void SavePermanentFile(string destfName)
      {
         PersistFiling();
         if (!this.CheckXml()) throw new Exception(Resolver.Get("ServerErrors.CorruptedArchive"));

         if (permStream != null) permStream.Dispose();

         PermFileName = destfName;
         if (File.Exists(PermFileName))
            File.Delete(PermFileName);

         providerLock.EnterWriteLock();
         try
         {
            // CreatePermanentFile reads from tmpStream, which PersistFiling reopened.
            FileHelper.CreatePermanentFile(PermFileName, this.tmpStream, ProductVersion, ProductSerial);
            InitPermFile(PermFileName);
            HasPermanentFile = true;
         }
         finally {
            providerLock.ExitWriteLock();
         }
         lock (lockDirty) {
            isDirty = false;
         }
      }

      /// <summary>
      /// Persists the filing is disposed and saved to a new file
      /// </summary>
      public void SavePermanentFile(string destfName, string taxType, short taxYear)
      {
         PersistFiling();
         if (!this.CheckXml()) throw new Exception(Resolver.Get("ServerErrors.CorruptedArchive"));

         if (permStream != null) permStream.Dispose();

         PermFileName = destfName;
         if (File.Exists(PermFileName))
            File.Delete(PermFileName);

         providerLock.EnterWriteLock();
         try {
            FileHelper.CreatePermanentFile(PermFileName, tmpStream, ProductVersion, ProductSerial, taxType, taxYear);
         }
         finally {
            providerLock.ExitWriteLock();
         }
         lock (lockDirty) {
            isDirty = false;
         }
      }



      /// <summary>
      /// Saves to the current PermFileName, creating the file when it is absent and updating it
      /// otherwise. permStream is reopened in both cases.
      /// </summary>
      public void SavePermanentFile()
      {
         PersistFiling();
         if (!this.CheckXml()) throw new Exception(Resolver.Get("ServerErrors.CorruptedArchive"));

         if (permStream != null) permStream.Dispose();
         if (!File.Exists(PermFileName)) {
            providerLock.EnterWriteLock();
            try {
               FileHelper.CreatePermanentFile(this.PermFileName, this.tmpStream, ProductVersion, ProductSerial);
               InitPermFile(PermFileName);
            }
            finally {
               providerLock.ExitWriteLock();
            }
         }
         else {
            providerLock.EnterWriteLock();
            try {
               FileHelper.UpdatePermanentFile(this.PermFileName, this.tmpStream, ProductVersion, ProductSerial);
               InitPermFile(PermFileName);
            }
            finally {
               providerLock.ExitWriteLock();
            }
         }
         lock (lockDirty) {
            isDirty = false;
         }
      }

      /// <summary>
      /// Checks if the Xml can be read properly
      /// </summary>
      /// <returns>true/false</returns>
      public bool CheckXml()
      {
         bool isOK = false;
         providerLock.EnterReadLock();
         try {
            tmpStream.Seek(0, SeekOrigin.Begin);
            using (ZipFile testZip = ZipFile.Read(tmpStream)) {
               setZip(testZip, userPassword);
               if (testZip.ContainsEntry("brinemex.bin")) {
                  try {
                     using (Stream testZipStream = testZip["brinemex.bin"].OpenReader()) {
                        XDocument.Load(testZipStream);
                        isOK = true;
                     }
                  }
                  catch { }
               }
            }
         }
         finally {
            providerLock.ExitReadLock();
         }
         return isOK;
      }
      #endregion

      #region snapshot methods
      public IEnumerable<ISnapshotData> GetSnapshots()
      {
         // An archive with no snapshots leaves the cache empty, so it is scanned on every call.
         if (!lstSnapShots.Any()) PopulateSnaphots();
         return lstSnapShots;
      }

      private void PopulateSnaphots()
      {
         // A caller that already holds the read lock is not made to take it again. GetSnapshot
         // relies on this.
         bool enteredRead = providerLock.IsReadLockHeld;
         if (!enteredRead) providerLock.EnterReadLock();
         try {
            lstSnapShots.Clear();
            tmpStream.Seek(0, SeekOrigin.Begin);
            using (ZipFile tmpFile = ZipFile.Read(tmpStream)) {
               setZip(tmpFile, userPassword);
               // Entries whose names start with "snpsht" are snapshots. FileHelper.FromFileName
               // takes the id and timestamp from the name.
               foreach (ZipEntry zentry in tmpFile.Entries.Where(z => z.FileName.Substring(0, "snpsht".Length) == "snpsht")) {
                  Guid snapShotId = Guid.Empty;
                  DateTime ds = new DateTime();
                  FileHelper.FromFileName(zentry.FileName, out snapShotId, out ds);
                  lstSnapShots.Add(new SnapshotData(snapShotId, ds));
               }
            }
         }
         finally {
            if (!enteredRead) providerLock.ExitReadLock();
         }
      }

      /// <summary>
      /// Returns a copy that carries the entry's bytes. It returns the cached metadata without
      /// bytes when no matching entry is found, and null for an unknown id.
      /// </summary>
      public ISnapshotData GetSnapshot(Guid snapshotID)
      {
         ISnapshotData snp = null;
         bool enteredRead = providerLock.IsReadLockHeld;
         if (!enteredRead) providerLock.EnterReadLock();
         try {
            if (!lstSnapShots.Any()) PopulateSnaphots();
            snp = lstSnapShots.FirstOrDefault(e => e.SnapshotID == snapshotID);
            if (snp != null) {
               tmpStream.Seek(0, SeekOrigin.Begin);
               using (ZipFile tmpFile = ZipFile.Read(tmpStream)) {
                  setZip(tmpFile, userPassword);
                  string fName = FileHelper.BuildFileName(snp.SnapshotID, snp.DateStamp);
                  var tmpEntry = tmpFile.Entries.Where(z => z.FileName == fName).FirstOrDefault();

                  if (tmpEntry == null) {
                     // Fallback lookup by id alone, with prefix "snpsht_<id>_", which matches
                     // whatever timestamp the entry name carries.
                     fName = "snpsht_" + snp.SnapshotID.ToString() + "_";
                     tmpEntry = tmpFile.Entries.Where(z => z.FileName.StartsWith(fName)).FirstOrDefault();
                  }

                  if (tmpEntry != null) {
                     ISnapshotData tmpSp = null;
                     using (MemoryStream ms = new MemoryStream()) {
                        tmpEntry.Extract(ms);
                        tmpSp = new SnapshotData(snapshotID, snp.DateStamp, ms.ToArray());
                     }
                     return tmpSp;
                  }
               }
            }
         }
         finally {
            if (!enteredRead) providerLock.ExitReadLock();
         }
         return snp;
      }

      /// <summary>
      /// Adds a SnapShot and Returns
      /// True if successfull
      /// </summary>
      /// <param name="snapshot"></param>
      /// <returns></returns>
      public bool AddSnapShot(ISnapshotData snapshot)
      {
         // Writes the snapshot bytes as a new entry and saves the archive. It returns true every
         // time; failures surface as exceptions.
         bool enteredWrite = providerLock.IsWriteLockHeld;
         if (!enteredWrite) providerLock.EnterWriteLock();
         try {
            string outfn = FileHelper.BuildFileName(snapshot.SnapshotID, snapshot.DateStamp);
               tmpStream.Dispose();
               using (ZipFile tmpFile = ZipFile.Read(ZipFileName)) {
                  setZip(tmpFile, userPassword);
                  tmpFile.AddEntry(outfn, snapshot.Buffer);
                  tmpFile.Save(ZipFileName);
               }
               InitTempFile(ZipFileName);
               // The item is appended only to a cache that is already populated; an empty cache is
               // rebuilt from the archive on the next read.
               if (lstSnapShots.Any()) lstSnapShots.Add(snapshot);
         }
         finally {
            if (!enteredWrite) providerLock.ExitWriteLock();
         }
         return true; 
      }

      /// <summary>
      /// Removes a snapshot from the archive
      /// </summary>
      /// <param name="snapshotID">SnapShotId to remove</param>
      /// <returns>true - success, false - not found</returns>
      public bool DeleteSnapShot(Guid snapshotID)
      {
         bool isFound = false;
         bool enteredWrite = providerLock.IsWriteLockHeld;
         if (!enteredWrite) providerLock.EnterWriteLock();
         try {
            // Lookup uses the cache only, so an id that is not cached returns false without
            // touching the archive.
            ISnapshotData snp = lstSnapShots.Where(e=>e.SnapshotID == snapshotID).FirstOrDefault();
            if (snp != null) {
               tmpStream.Dispose();
               using (ZipFile tmpFile = ZipFile.Read(ZipFileName)) {
                  setZip(tmpFile, userPassword);
                  // Only the entry named exactly from the cached id and timestamp is removed. The
                  // cache item is dropped even when no such entry exists.
                  var tmpEntry = tmpFile.Entries.Where(z => z.FileName == FileHelper.BuildFileName(snp.SnapshotID, snp.DateStamp)).FirstOrDefault();
                  if (tmpEntry != null) {
                     tmpFile.RemoveEntry(tmpEntry.FileName);
                     tmpFile.Save(ZipFileName);
                  }
               }
               InitTempFile(ZipFileName);
               lstSnapShots.Remove(snp);
               isFound = true;
            }
         }
         finally {
            if (!enteredWrite) providerLock.ExitWriteLock();
         }

         return isFound;
      }
      #endregion

      /// <summary>
      /// Rewrites older attribute and element names into the current short forms, then marks both
      /// dirty flags. Both passes edit the serialized text and parse it again, so any match in the
      /// document is rewritten.
      /// </summary>
      private XDocument AlterXmlElems(XDocument FilingXML)
      {
         if (FilingXML.Element("Filing").Attribute("FilingID") != null) {
            FilingXML = XDocument.Parse(FilingXML.ToString()
                   .Replace("FilingID=", "id=")
                  .Replace("ApplicantID=", "id=")
                  .Replace("PlanID=", "id=")
                  
                  .Replace("TaxType=", "type=")
                  .Replace("TaxYear=", "year=")
                  .Replace("Version=", "version=")
                  
                  .Replace("TaxData>", "Data>")
                  
                  .Replace("Identifier=", "ident=")
                  .Replace("date=", "date=")
                  .Replace("name=", "name=")
                  );
            this.SetDirty();
         }

         // The second pass runs when "<f" appears anywhere in the text, and swaps the K/f element
         // names for S/V.
         if (FilingXML.ToString().Contains("<f")) {
            FilingXML = XDocument.Parse(FilingXML.ToString()
                  .Replace("<K", "<S")
                  .Replace("</K>", "</S>")
                  .Replace("<f", "<V")
                  .Replace("</f>", "</V>")
               );
            this.SetDirty();
         }

         return FilingXML;
      }

      #region dirty flag methods
      /// <summary>
      /// Marks the filing as changed for both the temporary archive and the permanent file.
      /// </summary>
      public void SetDirty()
      {
         lock (lockDirty) {
            isDirty = true;
            tempDirty = true;
         }
      }

      /// <summary>
      /// Clears isDirty and SysDirty, but leaves tempDirty as it is.
      /// </summary>
      public void SetClean()
      {
         lock (lockDirty) {
            isDirty = false;
            SysDirty = false;
         }
      }

      public bool IsDirty()
      {
         lock (lockDirty) {
            return isDirty;
         }
      }

      public bool SysDirty { get; set; }

      /// <summary>
      /// Declared last, but field initializers run before any constructor body, so every lock on it
      /// sees an object.
      /// </summary>
      private volatile object lockDirty = new object();
      #endregion

      #region IDisposable Members
      /// <summary>
      /// Closes both file handles, drops the cache and the XML, and deletes the temporary archive.
      /// A failed delete is swallowed and leaves ZipFileName set.
      /// </summary>
      public void Dispose()
      {
         providerLock.EnterWriteLock();
         try {
            if (tmpStream != null) { tmpStream.Dispose(); }
            if (permStream != null) { permStream.Dispose(); }

            lstSnapShots.Clear();
            FilingXML = null;

            if (!string.IsNullOrEmpty(ZipFileName)) {
               try
               {
                  File.Delete(ZipFileName);
                  ZipFileName = null;
               }
               catch
               { }
            }
         }
         finally {
            providerLock.ExitWriteLock();
         }
      }
      #endregion
   }
}

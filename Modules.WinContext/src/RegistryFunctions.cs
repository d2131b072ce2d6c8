/*
 * Stores per-user application settings under HKEY_CURRENT_USER and reads them back, with a typed
 * getter or setter for each registry value. Most keys sit under a base path built from the
 * configured application name. That base path holds sub-keys for system settings and update
 * options, and a per-tax-year list of recently used files sits at its own year-numbered path.
 * Registration, e-file and survey data live at fixed paths, and notification state lives at a path
 * built from the tax year. Most public methods open their key (usually creating it when absent),
 * read or write a few values, and close the key before returning, so no key handle is shared
 * between calls. The only shared state is a static cache of the e-file settings, which
 * GetEFileInfo fills and SaveEfileInfo clears.
 */
namespace Modules.WinContext
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Microsoft.Win32;
    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;

    #endregion

    /// <summary>
    /// this is the class where registry key values are read/written
    /// </summary>
    public static class RegistryFunctions
    {
        #region Constants

        /// <summary>
        /// Formatted with the application name by GetBaseKey; it is the parent of the System and
        /// Updates sub-keys.
        /// </summary>
        private const string baseKey0 = "Software\\LanraNo\\{0}";
        /// <summary>
        /// Formatted with a tax year instead of the application name by GetChildKeyYear, so
        /// notification state is kept apart for each year.
        /// </summary>
        private const string baseKeyYear = "Software\\LanraNo\\MellaLia {0}";
        private const string System = "System";
        private const string Updates = "Updates";
        private const string Notifications = "LastNotification";
        /// <summary>
        /// One key per tax year, holding the current file name and the numbered file slots.
        /// </summary>
        private const string loginKey = "Software\\LanraNo\\MellaLia\\LoginFiles_{0}";
        private const string surveyKey = "Software\\LanraNo\\MellaLia\\Survey_{0}";
        private const string legacyRegKey = "Software\\LanraNo\\MellaLia\\Reg";
        private const string registrationKey = "Software\\LanraNo\\MellaLia\\RegInfo";
        private const string efileKey = "Software\\LanraNo\\MellaLia\\Efile";
        private const string onvioUser = "OnvioUser";
        private const string favouriteFolder = "FileFolder";
        private const string legacyFolder = "LegacyFolderCurrent";
        private const string currentFile = "TaxFileCurrent";
        /// <summary>
        /// Slot value names run from TaxFile_0 to TaxFile_199; the 200 bound appears in both
        /// GetFilesList and GetNextLoginFileKey, so the two loops cover the same slots.
        /// </summary>
        private const string taxFile = "TaxFile_{0}";
        /// <summary>
        /// updateStart and updateFile get the tax year as a suffix, so reminder choices are kept
        /// per year while the Auto value is shared by all years.
        /// </summary>
        private const string updateStart = "DontBugStart{0}";
        private const string updateFile = "DontBugFile{0}";
        private const string updateCheck = "DateLastCheck";
        private const string dateLastNag = "DateLastNag";
        private const string dateFirstUse = "DateFirstUse{0}";
        private const string complete = "Complete_{0}";
        private const string autoKey = "Auto";
        private const string accessKey = "AccessInternet";

        #endregion


        #region Properties

        /// <summary>Gets the base key.</summary>
        private static string GetBaseKey
        {
            // Replaces 'ô' with 'o' in the application name before inserting it into the path;
            // every base-path lookup recomputes this string.
            get { return string.Format(RegistryFunctions.baseKey0, ConfigValues.Instance.ApplicationName.Replace('ô', 'o')); }
        }

        #endregion

        #region Methods

        /// <summary>Gets the child key.</summary>
        /// <param name="child">The child.</param>
        /// <returns>string.</returns>
        private static string GetChildKey(string child)
        {
            // Joins with a backslash, so GetChildKey(Updates) gives the base key followed by
            // \Updates.
            return $"{RegistryFunctions.GetBaseKey}\\{child}";
        }

        /// <summary>Gets the child key year.</summary>
        /// <param name="child">The child.</param>
        /// <param name="year">The year.</param>
        /// <returns>string.</returns>
        private static string GetChildKeyYear(string child, short year)
        {
            // The year fills the placeholder in baseKeyYear, and the child is appended after a
            // backslash, so each tax year gets its own notification key.
            return $"{string.Format(RegistryFunctions.baseKeyYear, year)}\\{child}";
        }

        /// <summary>
        /// Returns true only when Auto is true or missing, Frequency in days is positive, and at
        /// least that many whole days have passed since DateLastCheck. A missing DateLastCheck
        /// falls back to DateTime(0), the year 1, so the check is due on a first run. Example:
        /// Frequency 7 and a last check 3 days and 20 hours ago gives Days = 3, which is below 7,
        /// so the result is false.
        /// </summary>
        public static bool ShouldAutoUpdate(short taxYear)
        {
            bool yes = false;
            string childKey = RegistryFunctions.GetChildKey(RegistryFunctions.Updates);
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(childKey, writable: true) ?? Registry.CurrentUser.CreateSubKey(childKey);

            if (GetBooleanValue(regKey, RegistryFunctions.autoKey, true))
            {
                int days = GetIntegerValue(regKey, "Frequency", 1);
                // A Frequency of 0 or less turns the check off whatever the date.
                if (days > 0)
                {
                    DateTime date = GetDateValue(regKey, updateCheck, new DateTime(0));
                    // TimeSpan.Days truncates, so partial days don't count; a DateLastCheck in the
                    // future gives a negative span and false.
                    yes = DateTime.Now.Subtract(date).Days >= days;
                }
            }
            regKey.Close();
            return yes;
        }

        /// <summary>
        /// Passes the default to GetValue as 1 or 0, so a missing value converts back to that same
        /// default. When the conversion yields no value, the default is kept, and a null key also
        /// returns the default.
        /// </summary>
        private static bool GetBooleanValue(RegistryKey key, string valueName, bool defaultValue)
        {
            bool value = defaultValue;
            if (key != null)
            {
                var boolValue = Conversion.ConvertToBooleanNull(key.GetValue(valueName, defaultValue ? 1 : 0));
                if (boolValue.HasValue)
                {
                    value = boolValue.Value;
                }
            }
            return value;
        }

        /// <summary>
        /// Falls back to defaultValue when the value is missing, is not a string, or won't parse.
        /// Calls that pass a DateTime as the third argument resolve to this overload.
        /// </summary>
        private static DateTime GetDateValue(RegistryKey key, string valueName, DateTime defaultValue)
        {
            return GetDateValue(key, valueName) ?? defaultValue;
        }

        /// <summary>
        /// With a format, parses exactly under the invariant culture; without one, uses
        /// DateTime.TryParse under the current culture. That matches how SetValue stores a DateTime
        /// as its current-culture ToString text. Returns null for a null key or for a missing,
        /// non-string or unparsable value.
        /// </summary>
        private static DateTime? GetDateValue(RegistryKey key, string valueName, string format = null)
        {
            DateTime? lastDateValue = null;
            if (key != null)
            {
                var literalValue = GetStringValue(key, valueName);
                if (!string.IsNullOrEmpty(literalValue))
                {
                    if (format != null)
                    {
                        if (DateTime.TryParseExact(literalValue, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                        {
                            lastDateValue = date;
                        }
                    }
                    else if (DateTime.TryParse(literalValue, out DateTime dateValue))
                    {
                        lastDateValue = dateValue;
                    }
                }
            }

            return lastDateValue;
        }

        /// <summary>
        /// Same pattern as GetBooleanValue: the default goes into GetValue so a missing value
        /// converts to it, and a failed conversion keeps the default.
        /// </summary>
        private static int GetIntegerValue(RegistryKey key, string valueName, int defaultValue)
        {
            int value = defaultValue;
            if (key != null)
            {
                var intValue = Conversion.ConvertToInteger(key.GetValue(valueName, defaultValue));
                if (intValue.HasValue)
                {
                    value = intValue.Value;
                }
            }
            return value;
        }

        /// <summary>
        /// The 'as' cast gives null for values that aren't strings, such as DWORDs, as well as for
        /// missing values.
        /// </summary>
        private static string GetStringValue(RegistryKey key, string valueName)
        {
            if (key == null)
                return null;

            return key.GetValue(valueName) as string;
        }

        /// <summary>
        /// Returns null when the value is missing or empty; a non-empty string that isn't a valid
        /// version makes Version.Parse throw.
        /// </summary>
        private static Version GetVersionValue(RegistryKey key, string valueName)
        {
            Version value = null;
            string strVer = GetStringValue(key, valueName);
            if (!string.IsNullOrEmpty(strVer))
            {
                value = Version.Parse(strVer);
            }
            return value;
        }

        /// <summary>Saves the update options.</summary>
        /// <param name="taxYear">The tax year.</param>
        /// <param name="auto">Auto Update</param>
        /// <param name="remindOnStart">if set to <c>true</c> [remind on start].</param>
        /// <param name="remindOnNetfile">if set to <c>true</c> [remind on netfile].</param>
        /// <returns>bool.</returns>
        public static bool SaveUpdateOptions(short taxYear, int auto, int remindOnStart, int remindOnNetfile)
        {
            // Auto is stored once for all years, and the two reminder flags under year-suffixed
            // names, all three as DWORDs. GetNaggingInfo later reads the reminder flags back as
            // booleans and negates them. Always returns true.
            string childKey = RegistryFunctions.GetChildKey(RegistryFunctions.Updates);
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(childKey, true) ?? Registry.CurrentUser.CreateSubKey(childKey);
            regKey.SetValue(autoKey, auto);
            regKey.SetValue(string.Format(RegistryFunctions.updateStart, taxYear), remindOnStart);
            regKey.SetValue(string.Format(RegistryFunctions.updateFile, taxYear), remindOnNetfile);
            regKey.Close();

            return true;
        }

        /// <summary>Gets the update options.</summary>
        /// <param name="remindOnStart">if set to <c>true</c> [remind on start].</param>
        /// <param name="remindOnNetfile">if set to <c>true</c> [remind on netfile].</param>
        /// <returns>bool.</returns>
        public static bool GetUpdateOptions(short taxYear, out int auto, out int remindOnStart, out int remindOnNetfile)
        {
            string childKey = RegistryFunctions.GetChildKey(RegistryFunctions.Updates);
            // Opening writable, or creating, means even this read leaves an Updates key behind.
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(childKey, true) ?? Registry.CurrentUser.CreateSubKey(childKey);
            // The casts expect DWORDs as written by SaveUpdateOptions; a value stored as another
            // type makes the cast throw. Missing reminders default to 0, and a missing Auto
            // defaults to 1, which matches the enabled default in ShouldAutoUpdate.
            remindOnStart = (int)regKey.GetValue(string.Format(RegistryFunctions.updateStart, taxYear), 0);
            remindOnNetfile = (int)regKey.GetValue(string.Format(RegistryFunctions.updateFile, taxYear), 0);

            auto = (int)regKey.GetValue(autoKey, 1);
            regKey.Close();

            return true;
        }

        /// <summary>
        /// Records the nag date in the Updates key and, only the first time for a given tax year,
        /// also records it as that year's first-use date. The date comes from DateToday_xxov when
        /// it parses as dd/MM/yyyy, otherwise from SystemDateTime.Today(). SetValue stores the
        /// DateTime as its ToString text, which GetNaggingInfo parses back through GetDateValue.
        /// </summary>
        public static void SaveLastNagDate(short taxYear)
        {
            var childKey = GetChildKey(Updates);
            var regKey = Registry.CurrentUser.OpenSubKey(childKey, true) ?? Registry.CurrentUser.CreateSubKey(childKey);
            var dateToday = GetDateValue(regKey, "DateToday_xxov", format: "dd/MM/yyyy") ?? BRINEMEX.Utilities.Tools.SystemDateTime.Today();
            regKey.SetValue(dateLastNag, dateToday);

            var valueName = string.Format(RegistryFunctions.dateFirstUse, taxYear);
            var valueData = GetStringValue(regKey, valueName);
            // An existing first-use date is never overwritten, so later calls move only
            // DateLastNag.
            if (string.IsNullOrEmpty(valueData))
            {
                regKey.SetValue(valueName, dateToday);
            }

            regKey.Close();
        }

        public static bool HasLastYearsKeys()
        {
            // Subtracting 1 from the tax year yields an int, hence the cast back to short; a null
            // result and an empty one both give false.
            IEnumerable<ActivationKey> lastYearKeys = RegKeyVerifyer.GetActivationKeys((short)(ConfigValues.Instance.TaxYear - 1));
            return lastYearKeys != null && lastYearKeys.Any();
        }

        /// <summary>Gets the reg login files.</summary>
        /// <param name="taxYear">The tax year.</param>
        /// <param name="currentSeqNbr">The registry current sequence nbr.</param>
        /// <returns>IEnumerable&lt;System.String&gt;.</returns>
        public static IEnumerable<RegTaxFile> GetRegLoginFiles(int taxYear, out int currentSeqNbr)
        {
            // Returns the remembered files of a tax year with their slot numbers. currentSeqNbr is
            // the slot of the file named by TaxFileCurrent, or -1 when the key did not exist, no
            // current name is stored, or the name matches no listed file.
            string childKey = string.Format(RegistryFunctions.loginKey, taxYear);
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(childKey, true);
            // A missing key is created empty and reported as holding no files.
            if (regKey == null)
            {
                regKey = Registry.CurrentUser.CreateSubKey(childKey);
                currentSeqNbr = -1;
                return new List<RegTaxFile>();
            }

            string currentTaxFile = (string)regKey.GetValue(currentFile, null);
            // ToList runs GetFilesList to the end while the key is still open. That pass also
            // deletes slots whose file no longer exists on disk, which is why the key is opened
            // writable.
            List<RegTaxFile> files = RegistryFunctions.GetFilesList(regKey).ToList();
            // Names are compared with ==, so the match is exact and case-sensitive; example:
            // TaxFileCurrent equal to the path in TaxFile_3 gives currentSeqNbr 3.
            var current = currentTaxFile != null ? files.Where(s => s.Name == currentTaxFile).FirstOrDefault() : null;
            currentSeqNbr = current != null ? current.SeqNumber : -1;
            regKey.Close();

            return files;
        }

        /// <summary>
        /// Lazily yields each slot from TaxFile_0 to TaxFile_199 whose path exists on disk,
        /// skipping empty slots, so sequence numbers can have gaps. Entries pointing to missing
        /// files are deleted as enumeration reaches them. The key must therefore be writable and
        /// still open until the caller has enumerated fully, which both callers ensure with ToList.
        /// </summary>
        private static IEnumerable<RegTaxFile> GetFilesList(RegistryKey regKey)
        {
            int count = 200;
            if (regKey == null)
            {
                yield break;
            }

            for (int i = 0; i < count; i++)
            {
                var keyname = string.Format(RegistryFunctions.taxFile, i);
                var file = (string)regKey.GetValue(keyname, null);
                // check that the FILE exists as well, if not, for now, rip this out of the registry
                if (file != null)
                {
                    if (File.Exists(file))
                    {
                        var tFile = new RegTaxFile { Name = file, SeqNumber = i };
                        yield return tFile;
                    }
                    else
                    {
                        // Deleting the value frees its slot for GetNextLoginFileKey to reuse.
                        regKey.DeleteValue(keyname);
                    }
                }
            }
        }

        /// <summary>Sets the reg current file.</summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="taxYear">The tax year.</param>
        /// <returns>bool.</returns>
        public static bool SetRegCurrentFile(string fileName, short taxYear)
        {
            // Marks fileName as current, then adds it to the slot list if it is absent. The result
            // comes from AddRegLoginFile, so false means the name was already listed, not that the
            // current-file write failed. The two steps open the key separately.
            string childKey = string.Format(RegistryFunctions.loginKey, taxYear);

            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(childKey, true) ?? Registry.CurrentUser.CreateSubKey(childKey);

            regKey.SetValue(currentFile, fileName);
            regKey.Close();

            return AddRegLoginFile(fileName, taxYear);
        }

        /// <summary>Gets the last legacy folder.</summary>
        /// <returns>string.</returns>
        public static string GetLastLegacyFolder()
        {
            // Returns an empty string, not null, when the System key or the value is missing;
            // GetFavouriteFolder returns null in that case.
            string folder = "";
            string childKey = RegistryFunctions.GetChildKey(RegistryFunctions.System);
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(childKey, true);

            if (regKey != null)
            {
                folder = (string)regKey.GetValue(legacyFolder, "");
                regKey.Close();
            }
            return folder;
        }

        /// <summary>Gets the reg Onvio User.</summary>
        /// <returns>string.</returns>
        public static string GetOnvioUser()
        {
            // Null when the System key or the user value is missing.
            string user = null;
            string childKey = RegistryFunctions.GetChildKey(RegistryFunctions.System);
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(childKey, true);

            if (regKey != null)
            {
                user = (string)regKey.GetValue(onvioUser, null);
                regKey.Close();
            }
            return user;
        }

        /// <summary>Sets the reg Onvio User</summary>
        /// <param name="name">Name of the user.</param>
        public static void SetRegOnvioUser(string name)
        {
            // Creates the System key on first write; name must not be null, since
            // RegistryKey.SetValue rejects null values.
            string childKey = RegistryFunctions.GetChildKey(RegistryFunctions.System);
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(childKey, true) ?? Registry.CurrentUser.CreateSubKey(childKey);
            regKey.SetValue(onvioUser, name);
            regKey.Close();
        }

        /// <summary>Sets the reg current folder.</summary>
        /// <param name="fName">Name of the f.</param>
        public static void SetRegCurrentFolder(string fName)
        {
            // Stored under the legacyFolder name, which GetLastLegacyFolder reads back.
            string childKey = RegistryFunctions.GetChildKey(RegistryFunctions.System);
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(childKey, true) ?? Registry.CurrentUser.CreateSubKey(childKey);
            regKey.SetValue(legacyFolder, fName);
            regKey.Close();
        }

        /// <summary>Sets the favourite folder.</summary>
        /// <param name="fPath">Name of the f.</param>
        public static void SetFavouriteFolder(string fPath)
        {
            string childKey = RegistryFunctions.GetChildKey(RegistryFunctions.System);
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(childKey, true) ?? Registry.CurrentUser.CreateSubKey(childKey);
            regKey.SetValue(favouriteFolder, fPath);
            regKey.Close();
        }

        /// <summary>Gets the favourite folder.</summary>
        /// <returns>string.</returns>
        public static string GetFavouriteFolder()
        {
            string folder = null;
            string childKey = RegistryFunctions.GetChildKey(RegistryFunctions.System);
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(childKey, true);
            if (regKey != null)
            {
                folder = (string)regKey.GetValue(favouriteFolder, null);
                regKey.Close();
            }
            return folder;
        }

        /// <summary>Adds the reg login file.</summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="taxYear">The tax year.</param>
        /// <returns>bool.</returns>
        public static bool AddRegLoginFile(string fileName, short taxYear)
        {
            // Adds fileName to the tax year's slot list only when no listed entry has exactly that
            // name. Returns true when it wrote a slot and false when the name was already present.
            bool done = false;

            string childKey = string.Format(RegistryFunctions.loginKey, taxYear);
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(childKey, true) ?? Registry.CurrentUser.CreateSubKey(childKey);

            // The lookup also prunes slots whose file is gone, so those slots are free before
            // GetNextLoginFileKey searches. A name that is listed but whose file no longer exists
            // is treated as absent and stored again.
            var retreivedFile = RegistryFunctions.GetFilesList(regKey).ToList().Where(t => t.Name == fileName).FirstOrDefault();
            // not there, set it
            if (retreivedFile == null)
            {
                // Example: slots 0 and 2 filled and slot 1 empty gives TaxFile_1.
                var freeKey = GetNextLoginFileKey(regKey, taxYear);
                regKey.SetValue(freeKey, fileName);

                done = true;
            }
            regKey.Close();

            return done;
        }

        /// <summary>Gets the free login file key.</summary>
        /// <param name="regKey">The reg key.</param>
        /// <param name="taxYear">The tax year.</param>
        /// <returns>string.</returns>
        private static string GetNextLoginFileKey(RegistryKey regKey, short taxYear)
        {
            // Scans upward from TaxFile_0 and returns the first name that has no value. When all
            // 200 slots are filled, the loop ends with keyname set to TaxFile_199, so the new file
            // replaces slot 199.
            var count = 200;
            var keyname = "";
            for (int i = 0; i < count; i++)
            {
                keyname = string.Format(RegistryFunctions.taxFile, i);

                if ((string)regKey.GetValue(keyname, null) == null)
                {
                    return keyname;
                }
            }

            return keyname;
        }

        #endregion

        #region Registration methods

        /// <summary>Sets the registration complete.</summary>
        /// <param name="taxYear">The tax year.</param>
        public static void SetRegistrationComplete(short taxYear)
        {
            // Stores the string "1" under Complete_ plus the year; GetRegistrationComplete
            // compares against that exact string.
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(RegistryFunctions.registrationKey, true) ?? Registry.CurrentUser.CreateSubKey(RegistryFunctions.registrationKey);
            regKey.SetValue(string.Format(RegistryFunctions.complete, taxYear), "1");
            regKey.Close();
        }

        public static bool GetRegistrationComplete(short taxYear)
        {
            bool value = false;
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(RegistryFunctions.registrationKey, true) ?? Registry.CurrentUser.CreateSubKey(RegistryFunctions.registrationKey);
            // A missing value reads as "" and gives false; only the string "1" counts, and a
            // non-string value makes the cast throw. Opening writable, or creating, means this
            // read also leaves the key in place.
            if ((string)regKey.GetValue(string.Format(RegistryFunctions.complete, taxYear), "") == "1")
            {
                value = true;
            }
            regKey.Close();
            return value;
        }

        /// <summary>Sets the registration info.</summary>
        /// <param name="regInfo">The reg info.</param>
        /// <returns>bool.</returns>
        public static bool SetRegistrationInfo(RegistrationInfo regInfo)
        {
            // Every string field must be non-null, because RegistryKey.SetValue rejects null
            // values; unlike SaveEfileInfo, no ?? "" substitution is made here. Always returns
            // true.
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(RegistryFunctions.registrationKey, true) ?? Registry.CurrentUser.CreateSubKey(RegistryFunctions.registrationKey);
            regKey.SetValue("Address", regInfo.Address);
            regKey.SetValue("City", regInfo.City);
            regKey.SetValue("Country", regInfo.Country);
            regKey.SetValue("DayPhone", regInfo.DayPhone);
            regKey.SetValue("DayPhoneArea", regInfo.DayPhoneArea);
            regKey.SetValue("DayPhoneExt", regInfo.DayPhoneExt);
            regKey.SetValue("Email", regInfo.Email);
            regKey.SetValue("FirstName", regInfo.FirstName);
            regKey.SetValue("Language", regInfo.Language);
            regKey.SetValue("Name", regInfo.Name);
            regKey.SetValue("NightPhone", regInfo.NightPhone);
            regKey.SetValue("NightPhoneArea", regInfo.NightPhoneArea);
            regKey.SetValue("PostCode", regInfo.PostCode);
            regKey.SetValue("Prov", regInfo.Prov);

            regKey.Close();

            return true;
        }

        /// <summary>Gets the registration info.</summary>
        /// <returns>RegistrationInfo.</returns>
        public static RegistrationInfo GetRegistrationInfo()
        {
            // Reads the registration fields from the current key. If that key doesn't exist, it
            // falls back to the legacy key and, when legacy data is found, copies it into the
            // current key so later calls read it directly. Returns null when neither key exists.
            RegistrationInfo regInfo = new RegistrationInfo();

            // Opened read-only and never created here, so the key's absence is what triggers the
            // legacy fallback.
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(RegistryFunctions.registrationKey, false);
            if (regKey == null)
            {
                regInfo = GetLegacyRegistrationInfo();
                if (regInfo != null)
                {
                    SetRegistrationInfo(regInfo);
                }
                return regInfo;
            }
            {

                regInfo.Address = (string)regKey.GetValue("Address", "");
                regInfo.City = (string)regKey.GetValue("City", "");
                regInfo.Country = (string)regKey.GetValue("Country", "");
                regInfo.DayPhone = (string)regKey.GetValue("DayPhone", "");

                regInfo.DayPhoneArea = (string)regKey.GetValue("DayPhoneArea", "");
                regInfo.DayPhoneExt = (string)regKey.GetValue("DayPhoneExt", "");
                regInfo.Email = (string)regKey.GetValue("Email", "");
                regInfo.FirstName = (string)regKey.GetValue("FirstName", "");
                // Language defaults to 0 when the configured language is FR and to 1 otherwise; a
                // stored value must be a DWORD for the cast.
                regInfo.Language = (int)regKey.GetValue("Language", ConfigValues.Instance.Language == LanguageEnum.FR ? 0 : 1);
                regInfo.Name = (string)regKey.GetValue("Name", "");
                regInfo.NightPhone = (string)regKey.GetValue("NightPhone", "");
                regInfo.NightPhoneArea = (string)regKey.GetValue("NightPhoneArea", "");
                regInfo.PostCode = (string)regKey.GetValue("PostCode", "");
                regInfo.Prov = (string)regKey.GetValue("Prov", "");
                regKey.Close();

                return regInfo;
            }
        }

        /// <summary>Gets the legacy registration info.</summary>
        /// <returns>RegistrationInfo.</returns>
        private static RegistrationInfo GetLegacyRegistrationInfo()
        {
            // Reads the same fields from the legacy key and returns null if that key is absent;
            // the province is stored there as a number and turned into a code here.
            RegistrationInfo regInfo = new RegistrationInfo();

            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(RegistryFunctions.legacyRegKey, false);
            if (regKey == null)
            {
                return null;
            }
            {

                regInfo.Address = (string)regKey.GetValue("Address", "");
                regInfo.City = (string)regKey.GetValue("City", "");
                regInfo.Country = (string)regKey.GetValue("Country", "");
                regInfo.DayPhone = (string)regKey.GetValue("DayPhone", "");
                regInfo.DayPhoneArea = (string)regKey.GetValue("DayPhoneArea", "");
                regInfo.DayPhoneExt = (string)regKey.GetValue("DayPhoneExt", "");
                regInfo.Email = (string)regKey.GetValue("Email", "");
                regInfo.FirstName = (string)regKey.GetValue("FirstName", "");
                regInfo.Language = (int)regKey.GetValue("Language", ConfigValues.Instance.Language == LanguageEnum.FR ? 0 : 1);
                regInfo.Name = (string)regKey.GetValue("Name", "");

                regInfo.NightPhone = (string)regKey.GetValue("NightPhone", "");
                regInfo.NightPhoneArea = (string)regKey.GetValue("NightPhoneArea", "");
                regInfo.PostCode = (string)regKey.GetValue("PostCode", "");
                int provIndex = (int)regKey.GetValue("Prov", 0);

                // The split gives 14 codes; example: a stored Prov of 4 selects QC. A missing
                // value defaults to index 0, the first code, and an index outside 0–13 makes the
                // array access throw.
                string[] provsArray = "NL_PE_NS_NB_QC_ON_MB_SK_AB_BC_YT_NT_NU_OT".Split('_');
                regInfo.Prov = provsArray[provIndex];

                regKey.Close();

                return regInfo;
            }
        }

        #endregion

        #region EFILE methods

        /// <summary>
        /// Filled by GetEFileInfo and cleared by SaveEfileInfo; null means the next read goes to
        /// the registry.
        /// </summary>
        private static EFileInfo cacheEfileInfo;
        /// <summary>Gets the efile info.</summary>
        /// <returns>EFileInfo.</returns>
        public static EFileInfo GetEFileInfo()
        {
            // Later calls return this same instance without rereading, so changes a caller makes
            // to the returned object are seen by every later caller until SaveEfileInfo clears the
            // cache.
            if (cacheEfileInfo != null)
            {
                return cacheEfileInfo;
            }
            EFileInfo regInfo = new EFileInfo();
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(RegistryFunctions.efileKey, false);
            if (regKey == null)
            {
                // A missing key is created, so a first run yields an object holding only the
                // defaults.
                regKey = Registry.CurrentUser.CreateSubKey(RegistryFunctions.efileKey);
            }
            regInfo.Agent = (string)regKey.GetValue("Agent", "");
            regInfo.AgentQ = (string)regKey.GetValue("AgentQ", "");
            regInfo.City = (string)regKey.GetValue("City", "");
            regInfo.Country = (string)regKey.GetValue("Country", "");
            regInfo.DoQuebec = (int)regKey.GetValue("DoQuebec", 0);
            regInfo.EFileMethod = (int)regKey.GetValue("EFileMethod", 0);

            regInfo.Email = (string)regKey.GetValue("Email", "");
            regInfo.Fax = (string)regKey.GetValue("Fax", "");
            regInfo.Location = (string)regKey.GetValue("Location", "");
            regInfo.Name = (string)regKey.GetValue("Name", "");
            regInfo.Org = (string)regKey.GetValue("Org", "");
            regInfo.Password = (string)regKey.GetValue("Password", "");
            regInfo.PasswordQ = (string)regKey.GetValue("PasswordQ", "");
            regInfo.Phone = (string)regKey.GetValue("Phone", "");
            regInfo.PostCode = (string)regKey.GetValue("PostCode", "");
            regInfo.PrepType = (int)regKey.GetValue("PreparerType", 0);
            regInfo.Prov = (int)regKey.GetValue("Province", 0);
            regInfo.Street = (string)regKey.GetValue("Street", "");

            // HasCoin defaults to 1, unlike the other numeric fields, which default to 0.
            regInfo.hasCOIN = (int)regKey.GetValue("HasCoin", 1);
            regInfo.COIN = (string)regKey.GetValue("Coin", "");
            // The five T1013 values are read as a group: if any read or cast throws, all five are
            // reset together to null and false. A failure in the fields above is not caught and
            // reaches the caller.
            try
            {
                regInfo.T1013Group = (string)regKey.GetValue("T1013Group", "");
                regInfo.T1013GroupName = (string)regKey.GetValue("T1013GroupName", "");
                regInfo.T1013Rep = (string)regKey.GetValue("T1013Rep", "");
                regInfo.T1013BusNum = (string)regKey.GetValue("T1013BusNum", "");
                // SaveEfileInfo writes T1013Online as a bool, which SetValue stores as text, so it
                // is read through a boolean conversion rather than a cast.
                regInfo.T1013Online = Conversion.ConvertToBooleanSafe(regKey.GetValue("T1013Online", false));
            }
            catch (Exception)
            {
                regInfo.T1013Group = null;
                regInfo.T1013GroupName = null;
                regInfo.T1013Rep = null;
                regInfo.T1013BusNum = null;
                regInfo.T1013Online = false;
            }
            regKey.Close();

            cacheEfileInfo = regInfo;
            return regInfo;
        }

        /// <summary>Saves the efile info.</summary>
        /// <param name="regInfo">The reg info.</param>
        /// <returns>bool.</returns>
        public static bool SaveEfileInfo(EFileInfo regInfo)
        {
            // Clears the cache first so the next GetEFileInfo rereads what is written here. Null
            // strings are written as empty strings because SetValue rejects null values.
            cacheEfileInfo = null;
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(RegistryFunctions.efileKey, true) ?? Registry.CurrentUser.CreateSubKey(RegistryFunctions.efileKey);
            {
                regKey.SetValue("Agent", regInfo.Agent ?? "");
                regKey.SetValue("AgentQ", regInfo.AgentQ ?? "");
                regKey.SetValue("City", regInfo.City ?? "");
                regKey.SetValue("Country", regInfo.Country ?? "");
                regKey.SetValue("DoQuebec", regInfo.DoQuebec);
                regKey.SetValue("EFileMethod", regInfo.EFileMethod);
                regKey.SetValue("Email", regInfo.Email ?? "");
                regKey.SetValue("Fax", regInfo.Fax ?? "");
                regKey.SetValue("Location", regInfo.Location ?? "");
                regKey.SetValue("Name", regInfo.Name ?? "");
                regKey.SetValue("Org", regInfo.Org ?? "");
                regKey.SetValue("Password", regInfo.Password ?? "");
                regKey.SetValue("PasswordQ", regInfo.PasswordQ ?? "");
                regKey.SetValue("Phone", regInfo.Phone ?? "");
                regKey.SetValue("PostCode", regInfo.PostCode ?? "");
                regKey.SetValue("PreparerType", regInfo.PrepType);
                regKey.SetValue("Province", regInfo.Prov);
                regKey.SetValue("Street", regInfo.Street ?? "");
                regKey.SetValue("HasCoin", regInfo.hasCOIN);
                regKey.SetValue("Coin", regInfo.COIN ?? "");
                regKey.SetValue("T1013Group", regInfo.T1013Group ?? "");
                regKey.SetValue("T1013GroupName", regInfo.T1013GroupName ?? "");
                regKey.SetValue("T1013Rep", regInfo.T1013Rep ?? "");
                regKey.SetValue("T1013BusNum", regInfo.T1013BusNum ?? "");
                regKey.SetValue("T1013Online", regInfo.T1013Online);

                regKey.Close();

                return true;
            }
        }

        #endregion

        #region Survey methods

        /// <summary>
        /// Sets the survey info.
        /// </summary>
        /// <param name="sInfo">The s info.</param>
        /// <param name="taxYear">The tax year.</param>
        /// <returns>bool.</returns>
        public static bool SetSurveyInfo(SurveyInfo sInfo, short taxYear)
        {
            // Writes the eight survey answers for one tax year into that year's survey key;
            // GetSurveyInfo reads each back with an int cast, so they must be integers. Always
            // returns true.
            var childKey = string.Format(RegistryFunctions.surveyKey, taxYear);
            var regKey = Registry.CurrentUser.OpenSubKey(childKey, true) ?? Registry.CurrentUser.CreateSubKey(childKey);
            {
                regKey.SetValue("Age", sInfo.Age);
                regKey.SetValue("Income", sInfo.Income);
                regKey.SetValue("MailList", sInfo.MailList);
                regKey.SetValue("Method", sInfo.Method);
                regKey.SetValue("Occupation", sInfo.Occupation);
                regKey.SetValue("Preparer", sInfo.Preparer);
                regKey.SetValue("Returns", sInfo.Returns);
                regKey.SetValue("Store", sInfo.Store);

                regKey.Close();
                return true;
            }
        }

        /// <summary>
        /// Gets the survey info.
        /// </summary>
        /// <param name="taxYear">The tax year.</param>
        /// <returns>SurveyInfo.</returns>
        public static SurveyInfo GetSurveyInfo(short taxYear)
        {
            // Returns null when no survey was saved for the year; missing individual values read
            // as 0.
            SurveyInfo regInfo = new SurveyInfo();
            var childKey = string.Format(RegistryFunctions.surveyKey, taxYear);
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(childKey, true);
            if (regKey == null)
            {
                return null;
            }
            {
                regInfo.Age = (int)regKey.GetValue("Age", 0);
                regInfo.Income = (int)regKey.GetValue("Income", 0);
                regInfo.MailList = (int)regKey.GetValue("MailList", 0);
                regInfo.Method = (int)regKey.GetValue("Method", 0);
                regInfo.Occupation = (int)regKey.GetValue("Occupation", 0);
                regInfo.Preparer = (int)regKey.GetValue("Preparer", 0);
                regInfo.Returns = (int)regKey.GetValue("Returns", 0);
                regInfo.Store = (int)regKey.GetValue("Store", 0);

                regKey.Close();
                return regInfo;
            }
        }

        #endregion

        /// <summary>
        /// Builds the update-reminder state for a tax year from two keys: System supplies the
        /// internet-access flag, and Updates supplies the dates, reminder flags, the DateToday_xxov
        /// value and the Version_xxov value. Defaults apply when a key or value is missing. Last
        /// check and last nag fall back to 31 December of the tax year, first use to DateTime(0),
        /// and both Needed flags and CanAccessInternet to true.
        /// </summary>
        public static NaggingInfo GetNaggingInfo(short taxYear)
        {
            DateTime defaultDate = new DateTime(taxYear, 12, 31);
            NaggingInfo info = new NaggingInfo { DateLastCheck = defaultDate, DateLastNag = defaultDate, DateFirstUse = new DateTime(0), NeededOnAppStart = true, NeededOnFiling = true, CanAccessInternet = true };

            string childKey = RegistryFunctions.GetChildKey(RegistryFunctions.System);
            // Both keys are opened read-only and never created, unlike most methods here.
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(childKey);
            if (regKey != null)
            {
                info.CanAccessInternet = GetBooleanValue(regKey, accessKey, true);
                regKey.Close();
            }

            string updatesKey = GetChildKey(Updates);
            regKey = Registry.CurrentUser.OpenSubKey(updatesKey);
            if (regKey != null)
            {
                info.DateLastCheck = GetDateValue(regKey, updateCheck, defaultDate);
                info.DateLastNag = GetDateValue(regKey, dateLastNag, defaultDate);
                // The stored DontBug values default to false, so a missing value leaves the
                // reminder needed and a stored true suppresses it.
                info.NeededOnAppStart = !GetBooleanValue(regKey, String.Format(updateStart, taxYear), default);
                info.NeededOnFiling = !GetBooleanValue(regKey, String.Format(updateFile, taxYear), default);
                info.DateFirstUse = GetDateValue(regKey, String.Format(dateFirstUse, taxYear), new DateTime(0));
                // DateToday is set only from a value that parses exactly as dd/MM/yyyy, otherwise
                // null; it and ThisVersion keep their initial values when the Updates key is
                // missing.
                info.DateToday = GetDateValue(regKey, "DateToday_xxov", format: "dd/MM/yyyy");
                info.ThisVersion = GetVersionValue(regKey, "Version_xxov");
                regKey.Close();
            }

            return info;
        }

        /// <summary>
        /// Gets or stores the last notification ID.
        /// </summary>
        public static int LastNotificationID(int? notificationID = null)
        {
            // Reads the stored notification ID for the configured tax year, 0 if missing. When
            // notificationID is given and differs, it stores that ID and returns it. Example:
            // stored 5 and argument 7 writes 7 and returns 7; argument null returns 5 without
            // writing.
            var childKey = GetChildKeyYear(Notifications, ConfigValues.Instance.TaxYear);
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(childKey, true) ?? Registry.CurrentUser.CreateSubKey(childKey);
            var lastNotificationID = GetIntegerValue(regKey, "ID", 0);
            // Equals compares the boxed argument by value, so passing the stored ID again skips
            // the write.
            if (notificationID.HasValue && !lastNotificationID.Equals(notificationID))
            {
                regKey.SetValue("ID", notificationID);
                lastNotificationID = notificationID.Value;
            }
            regKey.Close();
            return lastNotificationID;
        }

        public static bool ShouldCheckNotifications()
        {
            var childKey = GetChildKeyYear(Notifications, ConfigValues.Instance.TaxYear);
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(childKey, true) ?? Registry.CurrentUser.CreateSubKey(childKey);
            // UpdateCheckNotifications stores Checked as UtcNow text; a missing or unparsable
            // value falls back to MinValue, which makes a check due.
            var lastChecked = GetDateValue(regKey, "Checked", defaultValue: DateTime.MinValue);
            regKey.Close();
            // The interval is 1 minute in debug mode and 12 × 60 = 720 minutes otherwise; example:
            // Checked 11 hours ago gives false, and 13 hours ago gives true. Parsing yields a
            // DateTime of unspecified kind, which is compared directly with UtcNow.
            return DateTime.UtcNow > lastChecked.AddMinutes((ConfigValues.Instance.IsDebug ? 1 : 12 * 60));
        }

        public static void UpdateCheckNotifications()
        {
            var childKey = GetChildKeyYear(Notifications, ConfigValues.Instance.TaxYear);
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(childKey, true) ?? Registry.CurrentUser.CreateSubKey(childKey);
            // SetValue stores UtcNow as its current-culture text, and ShouldCheckNotifications
            // parses it back under the same culture.
            regKey.SetValue("Checked", DateTime.UtcNow);
            regKey.Close();
        }
    }
}

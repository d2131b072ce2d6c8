/*
 * Keeps process-wide settings in one object reached through the lazily created Instance singleton.
 * The constructor gives every setting a default; callers then read and write the public fields
 * directly, for example Capabilities reads IsDebug and writes CVITPMode. The string constants are
 * setting names kept alongside the fields that hold the values.
 */
using System;
using BRINEMEX.Infrastructure.Enums;
using System.Security;

namespace BRINEMEX.Infrastructure
{
    //Use this class for parameters, think of it as 'global'
    public class ConfigValues
    {
        /// <summary>
        /// Starts false; nothing here sets it true, so callers mark when setup is done.
        /// </summary>
        public bool Initialized;
        public string CurrentPath;

        /// <summary>
        /// Names only: each constant's value is a text key, not the setting itself.
        /// </summary>
        public const string typeStr = "ApplicationType";
        public const string yearStr = "ApplicationYear";
        public const string kindStr = "ApplicationKind";
        public const string checkStr = "Check";
        public const string saltStr = "Salt";
        public const string productionStr = "Production";
        public const string securedStr = "Secured";
        public const string debugStr = "Debug";
        public const string outputStr = "Output";
        public const string onvioPathStr = "OnvioPath";
        public const string version = "Version";
        public const string serial = "Serial";
        public const string language = "Language";
        public const string librarySource = "LibrarySource";
        public const string libraryPartial = "libraryPartial";
        public const string DDMEvaluationTimeoutStr = "DDMEvaluationTimeout";
        public const string CalcTimeoutStr = "CalcTimeout";
        public const string PlanSyncCheck = "PlanSyncCheck";
        public const string CC = "CC";
        public const string threadSID = "uid";
        public const string threadUID = "user";
        public const string threadLNG = "lang";
        public const string threadCON = "context";
        public const string logStr = "LoggingLevel";
        public const string encryptStr = "EncryptLevel";
        public const string repoStr = "Repo";
        public const string efileTest = "EfileTestMode";

        public TaxTypeEnum TaxType;
        public short TaxYear;
        public LanguageEnum Language;
        public LibrarySourceEnum LibrarySource;

        public bool IsProduction;
        public bool IsSecured;
        public bool IsDebug;
        public bool IsOutput;
        public bool IsCompiler; // set to true when generating input for dot net compiler

        public string Version;
        public string Serial;

        public string ApplicationName;
        public string ApplicationKind;
        public string RootPath;
        public string TempPath;
        /// <summary>
        /// FullDictionary starts true; the other mode flags below start false.
        /// </summary>
        public bool FullDictionary;
        public bool EfileTestMode;
        public bool CVITPMode;
        public bool DTMode;
        public int DDMEvaluationTimeout;
        public int CalcTimeout;
        /// <summary>
        /// Slip limits; the healers use their names (nameof) as conversion-context keys.
        /// </summary>
        public int MaxT5008;
        /// <summary>
        /// Neither slip limit is assigned in the constructor, so both stay 0 until a caller sets
        /// them.
        /// </summary>
        public int MaxReleve18;

        public int PortNumber;
        public string Scheme;
        public string Host;
        public string ApplicationPath;
        public string OnvioPath;

        /// <summary>
        /// Defaults are LoggingLevel 5, SyncLevel 0 and EncryptLevel 0.
        /// </summary>
        public byte LoggingLevel;
        public byte SyncLevel;
        public byte EncryptLevel;
        public string ContentString;
        public string SchemaRootPath;

        /// <summary>
        /// Volatile so a thread that sees the reference outside the lock also sees the finished
        /// object.
        /// </summary>
        private static volatile ConfigValues instance = null;
        private static readonly object padlock = new object();

        /// <summary>
        /// Public, so separate instances can be created apart from the shared one returned by
        /// Instance.
        /// </summary>
        public ConfigValues()
        {
            Initialized = false;
            TaxType = TaxTypeEnum.T2;
            TaxYear = 2016;
            Language = LanguageEnum.en;
            LibrarySource = LibrarySourceEnum.Default;
            IsProduction = true;
            IsSecured = true;
            IsDebug = false;
            IsOutput = false;

            IsCompiler = false;

            Version = "1.0.0.0";
            Serial = "111111";
            ApplicationName = "MellaLia";
            ApplicationKind = "Windows";
            RootPath = @"\";
            TempPath = @"\temp";
            // Null until a caller assigns a working path.
            CurrentPath = null;
            PortNumber = 80;
            Scheme = "http";
            Host = "localhost";
            ApplicationPath = "/";
            OnvioPath = "https://portal.example";
            FullDictionary = true;
            EfileTestMode = false;
            CVITPMode = false;
            DTMode = false;
            DDMEvaluationTimeout = 4000;
            CalcTimeout = 180000;
            LoggingLevel = 5;
            SyncLevel = 0;
            EncryptLevel = 0;
            ContentString = null;
            SchemaRootPath = @"\\specserver.example\Share\Tools\BRINEMEX\Spec";

            SecureString pwd = new SecureString();
            pwd.AppendChar('E');
        }

        public static ConfigValues Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists; the inner one keeps two
                // threads that both saw null from each building an instance.
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new ConfigValues();
                        }
                    }
                }

                return instance;
            }
        }
    }
}

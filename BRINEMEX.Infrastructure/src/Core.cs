/*
 * Gathers shared constants: string keys, short plan identifiers and int identifiers under the AFR
 * prefix. Because they are const fields, their values are compiled into every calling assembly, so
 * changing one means rebuilding those callers.
 */
namespace BRINEMEX.Infrastructure
{
    /// <summary>
    /// Core keys and identifiers
    /// </summary>
    public static class Core
    {
        /// <summary>
        /// Some member names differ from their key text: version holds "ver" and testmode holds
        /// "nf_ok". Code that stores or reads these keys must use the constant, not the member
        /// name.
        /// </summary>
        public const string name = "name";
        public const string identifier = "identifier";
        public const string qidentifier = "qidentifier";
        public const string date = "date";
        public const string app = "app";
        public const string lic = "lic";
        public const string lang = "lang";
        public const string version = "ver";
        public const string serial = "serial";
        public const string testmode = "nf_ok";
        public const string debug = "debug";
        public const string systime = "systime";
        public const string online = "online";
        public const string calc = "calc";
        public const string mode = "mode";
        public const string prov = "prov";
        public const string cc = "cc";
        public const string efile = "efile";
        public const string hasNoEFileNumber = "hasNoEFileNumber";

        /// <summary>
        /// Plan identifiers are short; the reserved ones count down from 99 to 95, while
        /// GIFIImport_Plan stands apart at 3680.
        /// </summary>
        public const short AFR_Plan = 99;
        public const short FENVALIN_Plan = 98;
        public const short ExpressNOA_Plan = 97;
        public const short OnBalance_Plan = 96;
        public const short PriorCF_Plan = 95;
        public const short GIFIImport_Plan = 3680;

        /// <summary>
        /// These are int, not short, so assigning one to a short plan field needs an explicit cast.
        /// </summary>
        public const int AFR_Flag = 9925;
        public const int AFR_Value = 50;
        public const int AFR_Name = 51;
        public const int AFR_Enum = 60;

        /// <summary>
        /// The key text keeps mixed case and can differ from the member name; for example,
        /// addressChange is stored as "isAddressNew" and noa as "NumberNOA".
        /// </summary>
        public const string craEmail = "craEmail";
        public const string craNetfileMessage = "CraNetfileMessage";
        public const string mrqFirstTime = "mrqFirstTime";
        public const string addressChange = "isAddressNew";
        public const string directDepositChangeQc = "QC_DD_Change";
        public const string noa = "NumberNOA";
    }
}

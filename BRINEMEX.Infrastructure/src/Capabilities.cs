/*
 * Holds the feature flags, support contacts and filing mode of the running product. The
 * constructor calls ResetCapabilities, which clears the flags to defaults, applies the product
 * type's switch case, widens support from any activation keys and picks a starting filing mode.
 * SetEFileMode later switches the mode within what the flags allow and writes CVITPMode into the
 * shared ConfigValues singleton. The getters combine the flags with internet access and choose the
 * English or French contact from the current language.
 */
using BRINEMEX.Infrastructure.Enums;
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure
{
    public class Capabilities
    {
        /// <summary>
        /// Only ever assigned true here and in ResetCapabilities; the Get...Supported getters AND
        /// it with the matching support flag.
        /// </summary>
        private bool accessToInternet = true;

        private ProductType mainType;
        private ProductSubType subType;
        private FilingType filingMode;
        private string productCode = "DEM";
        private string application;
        private bool _nf_ok;
        private bool supportsNetFile = true;
        private bool supportsEfile;
        private bool supportsPro;
        private string supportEmailE;
        private string supportEmailF;
        private string supportPhoneE;
        private string supportPhoneF;
        private bool hasSupport;
        private LanguageEnum language;
        private int freeReturnsAvailable;
        private int paidReturnsAvailable;
        private string allCDKeys;

        /// <summary>
        /// Reset runs before application and language are stored; ResetCapabilities touches neither
        /// field, so the order does not change the result.
        /// </summary>
        public Capabilities(ProductType type, LanguageEnum lang, string app)
        {
            ResetCapabilities(type);
            application = app;
            language = lang;
        }

        public void SetLanguage(LanguageEnum lang)
        {
            language = lang;
        }

        public void Set_NF_OK(bool value)
        {
            _nf_ok = value;
        }

        /// <summary>
        /// Switches away from an unsupported mode. Example: Efile requested with supportsEfile
        /// false becomes Netfile; if supportsNetFile is also false the second check turns it back
        /// to Efile. CVITPMode in the global config is set only when the caller asks for it and the
        /// sub type is Volunteers; otherwise it is written false.
        /// </summary>
        public void SetEFileMode(FilingType mode, bool CVITP = false)
        {
            if (mode == FilingType.Efile && !supportsEfile)
            {
                mode = FilingType.Netfile;
            }

            if (mode == FilingType.Netfile && !supportsNetFile)
            {
                mode = FilingType.Efile;
            }

            filingMode = mode;
            ConfigValues.Instance.CVITPMode = CVITP && subType == ProductSubType.Volunteers;
        }

        /// <summary>
        /// Re-derives every flag for the given type, so calling it again discards changes made
        /// since, including filingMode and allCDKeys.
        /// </summary>
        public void ResetCapabilities(ProductType type, IEnumerable<ActivationKey> keys = null)
        {
            mainType = type;
            subType = ProductSubType.Public;
            allCDKeys = "";

            // Defaults that each case below may override; a type not handled by the switch keeps
            // these flags and the previous product code and contacts.
            accessToInternet = true;
            supportsNetFile = true;
            supportsEfile = false;
            supportsPro = false;

            switch (type)
            {
                case ProductType.Demo:
                    productCode = "DEMO";
                    supportsNetFile = false;
                    hasSupport = false;
                    supportEmailE = null;
                    supportEmailF = null;
                    supportPhoneE = null;
                    supportPhoneF = null;
                    break;
                case ProductType.Super:
                    productCode = "XXX";
                    subType = ProductSubType.Employees;
                    // Reads IsDebug at reset time, so Super gets e-file only when the debug flag
                    // was already set before this call.
                    supportsEfile = ConfigValues.Instance.IsDebug;
                    supportsNetFile = true;
                    hasSupport = true;
                    supportEmailE = "win@support.example";
                    supportEmailF = "win@soutien.example";
                    supportPhoneE = null;
                    supportPhoneF = null;
                    break;
                case ProductType.Volunteers:
                    productCode = "CVT";
                    subType = ProductSubType.Volunteers;
                    supportsEfile = true;
                    supportsNetFile = false;
                    hasSupport = true;
                    supportEmailE = "volunteer@support.example";
                    supportEmailF = "volunteer@soutien.example";
                    supportPhoneE = null;
                    supportPhoneF = null;
                    break;
                case ProductType.Pro:
                    productCode = "PRO";
                    supportsEfile = true;
                    supportsNetFile = false;
                    supportsPro = true;
                    hasSupport = true;
                    supportEmailE = "pro@support.example";
                    supportEmailF = "pro@soutien.example";
                    supportPhoneE = "1-800-555-0100";
                    supportPhoneF = "1-800-555-0100";
                    break;
                case ProductType.Vip:
                    // Vip and Plus share the same contacts and leave supportsNetFile on and
                    // supportsEfile off.
                    productCode = "RTV";
                    hasSupport = false;
                    supportEmailE = "plus@support.example";
                    supportEmailF = "plus@soutien.example";
                    supportPhoneE = "555-0101";
                    supportPhoneF = "555-0101";
                    break;
                case ProductType.Plus:
                    productCode = "UFP";
                    hasSupport = false;
                    supportEmailE = "plus@support.example";
                    supportEmailF = "plus@soutien.example";
                    supportPhoneE = "555-0101";
                    supportPhoneF = "555-0101";
                    break;
                case ProductType.Standard:
                    productCode = "UFS";
                    hasSupport = false;
                    supportEmailE = "win@support.example";
                    supportEmailF = "win@soutien.example";
                    supportPhoneE = null;
                    supportPhoneF = null;
                    break;
            }

            // Keys can only turn support on, never off. Example: a Demo reset with a key having
            // HasEfile and PaidReturns 3 ends with supportsEfile and supportsPro both true.
            if (keys != null)
            {
                foreach (ActivationKey k in keys)
                {
                    if (k.HasNetfile)
                    {
                        supportsNetFile = true;
                    }

                    if (k.HasEfile)
                    {
                        supportsEfile = true;
                    }

                    if (k.HasEfile && k.PaidReturns > 0)
                    {
                        supportsPro = true;
                    }
                }
            }

            // Chooses Efile whenever e-file is supported, otherwise Netfile, without checking
            // supportsNetFile.
            filingMode = supportsEfile ? FilingType.Efile : FilingType.Netfile;
        }

        public string Serial
        {
            get;
            set;
        }

        public int PaidReturnsAvailable
        {
            get { return paidReturnsAvailable; }
            set { paidReturnsAvailable = value; }
        }

        public int FreeReturnsAvailable
        {
            get { return freeReturnsAvailable; }
            set { freeReturnsAvailable = value; }
        }

        public string AllCDKeys
        {
            get { return allCDKeys; }
            set { allCDKeys = value; }
        }

        /// <summary>
        /// Follows ProductType, which can be changed through its setter without a reset.
        /// </summary>
        public bool ShowRecentFiles
        {
            get { return ProductType != ProductType.Volunteers; }
        }

        public bool ShowFullFilePath
        {
            get
            { return ProductType == ProductType.Pro || ProductType == ProductType.Super; }
        }

        /// <summary>
        /// Pro and Volunteers report their own code only while in Efile mode. Example: Pro in
        /// Netfile mode returns "Standard"; every other type returns ProductTypeCode whatever the
        /// mode.
        /// </summary>
        public string ActiveTypeCode
        {
            get
            {
                if (ProductType == ProductType.Pro || ProductType == ProductType.Volunteers)
                {
                    if (GetEfileMode == FilingType.Efile)
                    {
                        return ProductTypeCode;
                    }
                    else
                    {
                        return ProductType.Standard.ToString();
                    }
                }
                else
                {
                    return ProductTypeCode;
                }
            }
        }

        public string ProductTypeCode
        {
            // Uses the enum member name, unlike ProductCode, which holds the short code set in
            // ResetCapabilities.
            get { return ProductType.ToString(); }
        }

        public string ApplicantCode
        {
            get { return application; }
        }

        public bool NF_OK
        {
            get { return _nf_ok; }
        }

        public LanguageEnum Language
        {
            get { return language; }
        }

        public string ProductCode
        {
            get { return productCode; }
        }

        public ProductType ProductType
        {
            // Setting this does not rerun ResetCapabilities, so the flags, product code and
            // contacts stay those of the earlier type.
            get { return mainType; }
            set { mainType = value; }
        }

        public ProductSubType GetSubProductType
        {
            get { return subType; }
        }

        public bool GetNetFileSupported
        {
            get { return accessToInternet && supportsNetFile; }
        }

        public bool GetEfileSupported
        {
            get { return accessToInternet && supportsEfile; }
        }

        /// <summary>
        /// Unlike the other support getters, this ignores internet access.
        /// </summary>
        public bool GetProSupported
        {
            get { return supportsPro; }
        }

        public FilingType GetEfileMode
        {
            get { return filingMode; }
        }

        public string GetRequestEmail
        {
            // Any language other than en picks the French contact; the value can be null for types
            // whose case cleared it.
            get { return (language != LanguageEnum.en ? supportEmailF : supportEmailE); }
        }

        public string GetSupportEmail
        {
            get { return (language != LanguageEnum.en ? "soutien@product.example" : "support@product.example"); }
        }

        /// <summary>
        /// Null for Demo, Super, Volunteers and Standard.
        /// </summary>
        public string GetSupportPhone
        {
            get { return (language != LanguageEnum.en ? supportPhoneF : supportPhoneE); }
        }
    }
}

/*
 * Implements the host-side security, settings and subscription providers. SecurityProvider allows
 * every request. SettingsProvider turns filter categories into named global values: it reads
 * e-file and nagging data through RegistryFunctions and publishes each public property of
 * EFileInfo or NaggingInfo by reflection. SubscriptionProvider reads counts and registration
 * status from RegKeyVerifyer for the tax year captured at construction, and records registrations
 * with flag bits for free and pro returns. In CVITP mode its registration methods skip all checks
 * and writes.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Reflection;
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Tools;

namespace Modules.WinContext
{
    /// <summary>
    /// Every check returns true, whatever the user, filing or tax type.
    /// </summary>
    [System.Reflection.Obfuscation(
        Exclude = true,
        ApplyToMembers = true
    )]
    public class SecurityProvider : ISecurityProvider
    {
        public bool CanReadData(Guid userID, Guid filingID, TaxTypeEnum type)
        {
            return true;
        }

        public bool CanWriteData(Guid userID, Guid filingID, TaxTypeEnum type)
        {
            return true;
        }

        public bool CanModifyData(Guid userID, Guid filingID, TaxTypeEnum type)
        {
            return true;
        }
    }

    [System.Reflection.Obfuscation(
        Exclude = true,
        ApplyToMembers = true
    )]
    public class SettingsProvider : ISettingsProvider
    {
        private const string _EFILEPrefix = "efile";

        private const string _NAGPrefix = "nag";

        /// <summary>
        /// Only the two category names below produce values, and each value is named
        /// category-property, e.g. efile-Agent. Other names are skipped, and a name listed twice
        /// yields its values twice.
        /// </summary>
        public IEnumerable<IGlobalValue> GetSettings(Guid userID, params string[] filter)
        {
            var retval = new List<IGlobalValue>();

            foreach (string sCat in filter)
            {
                switch (sCat)
                {
                    case _EFILEPrefix:
                        // A null result still yields the CRA and MRQ values below, both false. CRA
                        // needs a non-blank five-character Agent, a non-blank Password and Org,
                        // and in CVITP mode a non-blank City.
                        var info = RegistryFunctions.GetEFileInfo();
                        
                        // Just write what is found; ok if info is not present
                        if (info != null)
                        {
                            // Every public property of EFileInfo is published with its reflected
                            // value and a type mapped from the property type, so adding a property
                            // to EFileInfo adds a setting.
                            var props = typeof(EFileInfo).GetProperties();

                            for (int idx = 0; idx < props.Length; idx++)
                            {
                                var pi = props[idx];

                                retval.Add(GlobalFactory.Value(string.Format("{0}-{1}", sCat, pi.Name),
                                    pi.GetValue(info, null), GlobalFactory.GetType(pi.PropertyType)));
                            }
                        }

                        // Fake properties CRA and MRQ
                        retval.Add(GlobalFactory.Value(string.Format("{0}-{1}", sCat, "CRA"),
                                info != null &&
                                    !string.IsNullOrWhiteSpace(info.Agent) &&
                                    info.Agent.Length == 5 &&
                                    !string.IsNullOrWhiteSpace(info.Password) &&
                                    !string.IsNullOrWhiteSpace(info.Org) &&
                                    (
                                        (ConfigValues.Instance.CVITPMode && !string.IsNullOrWhiteSpace(info.City)) ||
                                        !ConfigValues.Instance.CVITPMode
                                    ),
                                ValType.Boolean
                            )); // CRA Information Defined

                        // MRQ applies the same rule to AgentQ and PasswordQ, sharing Org and City;
                        // a four-character AgentQ makes it false.
                        retval.Add(GlobalFactory.Value(string.Format("{0}-{1}", sCat, "MRQ"),
                                info != null &&
                                    !string.IsNullOrWhiteSpace(info.AgentQ) &&
                                    info.AgentQ.Length == 5 &&
                                    !string.IsNullOrWhiteSpace(info.PasswordQ) &&
                                    !string.IsNullOrWhiteSpace(info.Org) &&
                                    (
                                        (ConfigValues.Instance.CVITPMode && !string.IsNullOrWhiteSpace(info.City)) ||
                                        !ConfigValues.Instance.CVITPMode
                                    ),
                                ValType.Boolean
                            )); // MRQ Information Defined
                        break;

                    case _NAGPrefix:
                        // Read for the tax year set in ConfigValues, not from any parameter of
                        // this call.
                        var nagging = RegistryFunctions.GetNaggingInfo(ConfigValues.Instance.TaxYear);

                        // if not found or parsed => assume sim
                        if (nagging.ThisVersion == null)
                        {
                            // Fills ThisVersion from the configured version string; Version.Parse
                            // throws if that string is malformed.
                            nagging.ThisVersion = System.Version.Parse(ConfigValues.Instance.Version);
                        }

                        // Reading each property runs its getter, including NaggingInfo's computed
                        // dates, versions and day counts, which call into Nagging.
                        var naggingProps = typeof(NaggingInfo).GetProperties();
                        for (int idx = 0; idx < naggingProps.Length; idx++)
                        {
                            var pi = naggingProps[idx];

                            string name = string.Format("{0}-{1}", sCat, pi.Name);
                            object val = pi.GetValue(nagging, null);
                            ValType vt = ValType.NotSupported;

                            // A non-null Version is published as text, e.g. a Version of 3.10
                            // becomes "3.10"; a null Version falls through to the type mapping
                            // below.
                            if (val != null && pi.PropertyType == typeof(System.Version))
                            {
                                val = val.ToString();
                                vt = ValType.Text;
                            }
                            else
                            {
                                vt = GlobalFactory.GetType(pi.PropertyType);
                            }

                            retval.Add(GlobalFactory.Value(name, val, vt));
                        }

                        break;

                    default:
                        break;
                }
            }

            return retval;
        }

        public bool WriteSettings(Guid userID, IEnumerable<IGlobalValue> settings)
        {
            throw new NotImplementedException();
        }
    }

    [System.Reflection.Obfuscation(
        Exclude = true,
        ApplyToMembers = true
    )]
    public class SubscriptionProvider : ISubscriptionProvider
    {
        /// <summary>
        /// Captured once from ConfigValues at construction; later configuration changes don't reach
        /// an existing instance.
        /// </summary>
        private readonly TaxTypeEnum taxType;
        private readonly short taxYear;

        public SubscriptionProvider()
        {
            taxType = ConfigValues.Instance.TaxType;
            taxYear = ConfigValues.Instance.TaxYear;
        }

        /// <summary>
        /// Reads the subscription check for the captured tax year and returns its free-return count
        /// when isFree is set, otherwise its subscription count.
        /// </summary>
        public int NumberOfReturnsAvailable(Guid userID, Guid filingID, bool isFree, byte? rank = default(byte?))
        {
            var rv = RegKeyVerifyer.GetSubsciptionCheck(taxYear);

            if (isFree)
            {
                return rv.FreeReturnsAvailable;
            }
            else
            {
                return rv.SubscriptionsAvailable;
            }
        }

        /// <summary>
        /// Of the four counts GetCountUsedFiled produces, only the free count is returned.
        /// </summary>
        public int NumberOfNetfiledReturns(Guid userID, Guid filingID)
        {
            int total, developer, subscription, free;

            RegKeyVerifyer.GetCountUsedFiled(out total, out developer, out subscription, out free);

            return free;
        }

        /// <summary>
        /// Adds the total and developer counts; the subscription and free counts are left out.
        /// </summary>
        public int NumberOfUsedReturns(Guid userID, Guid filingID)
        {
            int total, developer, subscription, free;

            RegKeyVerifyer.GetCountUsedFiled(out total, out developer, out subscription, out free);

            return total + developer;
        }


        /// <summary>
        /// Any status other than NotRegistered counts as registered, including ID.
        /// </summary>
        public bool IsRegistered(Guid userID, Guid filingID, string name, string date, string ident, bool isFree)
        {
            return RegKeyVerifyer.IsPersonRegistered(taxYear, ident, date, name) != ReturnRegStatus.NotRegistered;
        }

        /// <summary>
        /// Either returns true or throws. In CVITP mode it returns at once; otherwise a zero total
        /// count throws ActivationDemoKey, and the person's status decides whether a registration
        /// is written.
        /// </summary>
        public bool RegisterSubscription(Guid userID, Guid filingID, short Applicant,
            string Name, string Date, string Ident, bool isFree, bool autoAccept,
            bool isPro = false, byte? offer = default(byte?))
        {
            if (ConfigValues.Instance.CVITPMode)
                return true;

            // Flag bits are 0x40 for free and 0x8 for pro, so a free pro registration gets 0x48.
            byte registrationType = 0;

            if (isFree)
            {
                registrationType |= 0x40;
            }

            if (isPro)
            {
                registrationType |= 0x8;
            }

            int usedtotal, used, total, free;

            RegKeyVerifyer.GetCountUsed(out usedtotal, out used, out total, out free);

            if (total == 0)
            {
                throw new KnownException(ExceptionCodes.ActivationDemoKey, null);
            }

            var status = RegKeyVerifyer.IsPersonRegistered(taxYear, Ident, Date, Name);

            // Not yet registered
            if (status == ReturnRegStatus.NotRegistered)
            {
                // A new person fits if overall usage is below the total, or, on a free return, if
                // used is below free. Example: total 5, usedtotal 5, free 2, used 1 with isFree
                // passes on the second condition.
                if (usedtotal < total || (isFree && used < free))
                {
                    // Without autoAccept, a registration that would fit throws
                    // SubscriptionException carrying the person's details instead of registering.
                    if (!autoAccept)
                    {
                        throw new SubscriptionException(this.taxType, this.taxYear, filingID, Name, Date, Ident, isFree);
                    }

                    RegKeyVerifyer.RegisterUser(Ident, Date, Name, taxYear, registrationType);
                }
                else
                {
                    throw new SubscriptionsExceededException(this.taxType, this.taxYear, filingID);
                }
            }
            else if (status == ReturnRegStatus.ID && !isFree)
            {
                // An ID status on a paid return registers again only while usedtotal is below
                // total. Any other status, or ID on a free return, returns true without writing
                // anything.
                if (usedtotal < total)
                {
                    RegKeyVerifyer.RegisterUser(Ident, Date, Name, taxYear, registrationType);
                }
                else
                {
                    throw new SubscriptionsExceededException(this.taxType, this.taxYear, filingID);
                }
            }

            return true;
        }

        /// <summary>
        /// Records usage with no count checks: the SubscriptionType value forms the base byte, and
        /// the free and pro bits are ORed on as in RegisterSubscription.
        /// </summary>
        public void NotifySubscriptionUsage(Guid userID, Guid filingID, short Applicant,
            string Name, string Date, string Ident, bool isFree, SubscriptionType type, bool isPro)
        {
            if (ConfigValues.Instance.CVITPMode)
                return;

            byte registrationType = (byte)type;
            if (isFree)
            {
                registrationType |= 0x40;
            }

            if (isPro)
            {
                registrationType |= 0x8;
            }

            RegKeyVerifyer.RegisterUser(Ident, Date, Name, taxYear, registrationType);
        }
    }
}

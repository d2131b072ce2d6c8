namespace Modules.WinContext
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;
    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Domain;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;
    using BRINEMEX.Utilities.Tools;

    public static class Nagging
    {
        /// <summary>
        /// Say if a check is required for the resource requested
        /// </summary>
        /// <returns>True if a check is needed</returns>
        public static bool NeedToNag(short taxYear, ISettingsProvider settingsProvider, CheckUpdateCase checkCase)
        {
            var ts = new System.Diagnostics.TraceSource(nameof(Nagging));
            ts.TraceInformation("NeedToNag {0} ?", checkCase);

            var trace = new System.Func<int, bool, bool>((reason, decision) =>
            {
                ts.TraceInformation($"{reason}: {(decision ? "yes" : "no")}");
                return decision;
            });
            var saidNo = new System.Func<int, bool>(reason => trace(reason, false));
            var saidYes = new System.Func<int, bool>(reason => trace(reason, true));

            // Test mode never nags.
            if (ConfigValues.Instance.EfileTestMode)
            {
                return saidNo(0);
            }

            var nfo = GetNaggingInfoFromSettings(settingsProvider);

            // Settings can override the version and today's date, for testing. Otherwise the
            // running version and the system date are used.
            var thisVersion = nfo.ThisVersion ?? System.Version.Parse(ConfigValues.Instance.Version);
            var today = nfo.DateToday ?? SystemDateTime.Today();

            ts.TraceInformation($"Today is {today:yyyy-MM-dd}, running v.{thisVersion}");

            // A zero DateFirstUse means never set. It is set only on this in-memory copy and not
            // saved.
            if (nfo.DateFirstUse.Ticks == 0)
            {
                nfo.DateFirstUse = today;
            }

            // Let's begin checking if we need to nag...

            // Imported tax data (TaxTax, H&R Block) always leads to nagging,
            // EXCEPT IF the product version already contains the import logic...
            if (checkCase == CheckUpdateCase.OnConversionTT)
            {   // this should be checked/removed on every new tax year
                // Conversion cases come before the internet check, so they can say yes while
                // offline.
                return trace(1, nfo.TT_PENDING);
            }
            if (checkCase == CheckUpdateCase.OnConversionHRB)
            {   // this should be checked/removed on every new tax year
                return trace(2, nfo.HRB_PENDING);
            }

            // Everything else requires an internet connection
            if (!nfo.CanAccessInternet)
            {
                return saidNo(3);
            }

            // Do we need to nag...

            switch (checkCase)
            {
                case CheckUpdateCase.OnAppStart:
                    if (!nfo.NeededOnAppStart) return saidNo(4);    // NO, if not asked to

                    // The day count is rounded, so a nag about 12 hours ago rounds to 1 and is
                    // allowed again.
                    if (GetDaysSinceLastNag(nfo) < 1) return saidNo(5); // NO, if we just asked...

                    // New application version due soon?
                    if (thisVersion.CompareTo(nfo.NETFILE_VERSION) < 0 && today.CompareTo(nfo.NETFILE_UP_PLANNED) >= 0)
                    {
                        return saidYes(6);    // YES, late in EOL
                    }
                    // may also indicate the end of EOL season...
                    if (thisVersion.CompareTo(nfo.FINAL_MAIN_VERSION) < 0 && today.CompareTo(nfo.START_PEAK_SEASON) >= 0)
                    {
                        return saidYes(7);    // YES, a new version is up at the peak of season
                    }
                    break;

                case CheckUpdateCase.OnCF:
                    // YES if the version is not newer than the FIRST_VERSION setting
                    if (thisVersion <= nfo.FIRST_VERSION) return saidYes(12);
                    return saidNo(13);

                case CheckUpdateCase.OnPrint:
                case CheckUpdateCase.OnPDF:
                case CheckUpdateCase.OnNetFile:

                    if (!nfo.NeededOnFiling) return saidNo(8);  // NO, if not asked to

                    // We never nagged at time of filing (E-file, print or PDF) before a new version is open...
                    if (today.CompareTo(nfo.NETFILE_UP_PLANNED) < 0)
                    {
                        return saidNo(9);
                    }

                    // While EOL season...
                    if (today.CompareTo(nfo.END_OF_SEASON) <= 0)
                    {
                        // Strictly greater: at exactly STALENESS_DAYS there is no nag.
                        if (GetDaysSinceLastUpdate(nfo) > nfo.STALENESS_DAYS)
                        {
                            return saidYes(10);   // YES, if last new version was more than X days ago
                        }
                    }

                    // After the end of the EOL season...
                    if (today.CompareTo(nfo.END_OF_SEASON) > 0)
                    {
                        // Yes when the last check came before the last possible update date, for
                        // example when the app was never run after that release.
                        if (nfo.DateLastCheck.CompareTo(nfo.LAST_POSSIBLE_UP) < 0)
                        {
                            return saidYes(11);   // YES, if we never had the opportunity to check for updates
                        }
                    }
                    break;
            }

            // Any case not handled above, or a switch case that falls through with no rule, gives
            // no.
            return saidNo(-1);
        }

        /// <summary>
        /// Fetch the message from global settings
        /// </summary>
        public static string GetMessage(ISettingsProvider settingsProvider, Capabilities capabilities,
            CheckUpdateCase checkCase, out bool checkForUpdates)
        {
            StringBuilder head = new StringBuilder();
            StringBuilder body = new StringBuilder();

            // Only the pending-netfile branch before the planned date sets this to false.
            checkForUpdates = true;

            var nfo = GetNaggingInfoFromSettings(settingsProvider);

            var nfoThisVersion = nfo.ThisVersion ?? System.Version.Parse(ConfigValues.Instance.Version);
            var nfoToday = nfo.DateToday ?? SystemDateTime.Today();

            bool efiling_means_eol =
                capabilities.GetEfileSupported && capabilities.GetEfileMode == FilingType.EOL;

            // Starting with a trigger case, if any...

            if (checkCase == CheckUpdateCase.OnNetFile && nfo.NETFILE_PENDING && !capabilities.NF_OK)
            {
                head.Append(efiling_means_eol ? Resolver.Get("Intro.NagNetfileUpMustEOL") : Resolver.Get("Intro.NagNetfileUpMust"));

                body.Append(efiling_means_eol ? Resolver.Get("Intro.NagNetfileUpExplainEOL") : Resolver.Get("Intro.NagNetfileUpExplain"));
                if (nfoToday.CompareTo(nfo.CRA_OPEN_DATE) < 0)
                {
                    body.Append("{/para}{para}");
                    body.Append(efiling_means_eol ? Resolver.Get("Intro.NagNetfileUpOpenDateEOL") : Resolver.Get("Intro.NagNetfileUpOpenDate"));
                }

                if (nfoToday.CompareTo(nfo.NETFILE_UP_PLANNED) < 0)
                {
                    body.Append("{/para}{para}");
                    body.Append(Resolver.Get("Intro.NagNetfileUpCheckNearer"));
                    checkForUpdates = false;
                }
                else
                {
                    body.Append("{/para}{para}");
                    body.Append(Resolver.Get("Intro.NagNetfileUpCheckNow"));
                }

            }
            else if (checkCase == CheckUpdateCase.OnConversionTT)
            {
                head.Append(Resolver.Get("Intro.NagUpTT"));
                body.Append(Resolver.Get("Intro.NagUpCheckNow"));
            }
            else if (checkCase == CheckUpdateCase.OnConversionHRB)
            {
                head.Append(Resolver.Get("Intro.NagUpHRB"));
                body.Append(Resolver.Get("Intro.NagUpCheckNow"));
            }

            // Situation where we check updates against date last ck ...
            switch (checkCase)
            {
                case CheckUpdateCase.OnAppStart:
                case CheckUpdateCase.OnPrint:
                case CheckUpdateCase.OnPDF:
                case CheckUpdateCase.OnNetFile:

                    // Situation where the version is always older...
                    if (nfoThisVersion.CompareTo(nfo.FIRST_VERSION) == 0)
                    {
                        head.Clear();   // Let's clean up head first!
                        head.Append(Resolver.Get("Intro.NagUpOriginal"));
                    }
                    else
                    {
                        int days = GetDaysSinceLastUpdate(nfo);     // Check if we're past the norms...

                        if (days > nfo.STALENESS_DAYS)
                        {
                            // The localized text is expected to have a "{0}" slot for the day
                            // count, for example "{0}" becomes "45".
                            head.Append(Resolver.Get("Intro.NagUpSaysSince").Replace("{0}", $"{days}"));
                        }
                        else
                        {
                            head.Append(Resolver.Get("Intro.NagUpLately"));
                        }
                    }
                    break;
            }

            // Output is wrapped in {head}/{para} markers that the display side turns into
            // formatting. An empty head or body falls back to the generic texts.
            var sb = new StringBuilder();
            sb.Append("{head}");
            if (head.Length > 0)
            {
                sb.Append(head.ToString());
            }
            else
            {
                sb.Append(Resolver.Get("Intro.NagUpUpdates"));
            }
            sb.Append("{/head}");

            sb.Append("{para}");
            if (body.Length > 0)
            {
                sb.Append(body.ToString());
            }
            else
            {
                sb.Append(Resolver.Get("Intro.NagUpExplain"));
                sb.Append("{/para}{para}");
                sb.Append(Resolver.Get("Intro.NagUpAdvised"));
                sb.Append("{/para}{para}");
                sb.Append(Resolver.Get("Intro.NagUpCheckNow"));
            }
            sb.Append("{/para}");

            var message = sb.ToString();

            var ts = new System.Diagnostics.TraceSource(nameof(Nagging));
            ts.TraceInformation($"\r\n{message}");
            ts.TraceInformation($"CheckForUpdates? {(checkForUpdates ? "yes" : "no")}");

            return message;
        }

        /// <summary>
        /// Update settings with today...
        /// </summary>
        public static void SaveLastNagDate(short taxYear)
        {
            RegistryFunctions.SaveLastNagDate(taxYear);
        }
       
        /// <summary>
        /// Not read by the code shown here. NaggingInfo values come from settings instead.
        /// </summary>
        internal static class Configuration
        {
            public const bool NETFILE_PENDING = false;
            public const bool AFR_PENDING = false;
            public const bool FENVALIN_PENDING = false;

            public static readonly bool TT_PENDING = true;
            public static readonly bool HRB_PENDING = true;
            public static readonly DateTime CRA_OPEN_DATE = new DateTime(2026, 02, 23);
            public static readonly Version FIRST_VERSION = new Version(28, 0, 0, 0);
        }

        // --------- helper methods

        // Load from settings in DB...
        private static NaggingInfo GetNaggingInfoFromSettings(ISettingsProvider settingsProvider)
        {
            var info = new NaggingInfo();

            if (settingsProvider != null)
            {
                // Keys are expected to start with "nag-" and are matched to property names after
                // that prefix. A writable property with no matching key makes the indexer throw
                // KeyNotFoundException.
                var mp = settingsProvider.GetSettings(Guid.Empty, new[] { "nag" })
                    .ToDictionary(s => s.Key.Substring("nag-".Length), s => (object)s.Value);

                foreach (var property in typeof(NaggingInfo).GetProperties().Where(x => x.CanWrite))
                {
                    var setter = property.GetSetMethod();
                    if (setter != null)
                    {
                        var value = mp[property.Name];
                        if (value != null && property.PropertyType == typeof(System.Version))
                        {
                            // Version properties are stored as strings and parsed here. A bad
                            // string throws FormatException.
                            value = System.Version.Parse(value as string);
                        }
                        setter.Invoke(info, new[] { value });
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Get days since the service was last nagged
        /// </summary>
        /// <param name="info"></param>
        /// <returns>An integer that is greater or equal to zero</returns>
        internal static int GetDaysSinceLastNag(NaggingInfo info)
        {
            int daysSinceLastNag = 0;

            if (info != null)
            {
                var today = info.DateToday ?? SystemDateTime.Today();
                var diff = today.Subtract(info.DateLastNag);

                // Clamped to 0–365 and then rounded. For example, 1.6 days gives 2, and a future
                // date gives 0.
                daysSinceLastNag = Convert.ToInt32(Math.Round(Math.Max(0, Math.Min(diff.TotalDays, 365)), 0));
            }

            return daysSinceLastNag;
        }

        /// <summary>
        /// Get days since the service was last fully updated
        /// </summary>
        /// <param name="info"></param>
        /// <returns>An integer that's somewhat arbitrary between zero and effective days since first use</returns>
        internal static int GetDaysSinceLastUpdate(NaggingInfo info)
        {
            int daysSinceLastUpdate = 0;

            if (info != null)
            {
                var today = info.DateToday ?? SystemDateTime.Today();
                // With no first-use date, daysSinceFirstUse is zero, so the result is 0.
                var daysSinceFirstUse = info.DateFirstUse.Ticks == 0 ? new TimeSpan(0) : today.Subtract(info.DateFirstUse);
                var diff = today.Subtract(info.DateLastCheck);

                // The smaller of days since last check and days since first use, clamped to 0–365.
                // For example, a last check 100 days ago but first use 30 days ago gives 30.
                daysSinceLastUpdate = Convert.ToInt32(
                    Math.Round(
                        Math.Max(
                            Math.Min(
                                Math.Min(diff.TotalDays, daysSinceFirstUse.TotalDays), 365), 0), 0));
            }

            return daysSinceLastUpdate;
        }
    }
}

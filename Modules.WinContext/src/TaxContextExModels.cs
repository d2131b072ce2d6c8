/*
 * Holds plain data models for registration, survey, e-file and nagging information.
 * SettingsProvider publishes EFileInfo and NaggingInfo property by property through reflection, so
 * every public property added to them becomes a setting. NaggingInfo also derives its season dates
 * and version thresholds from CRA_OPEN_DATE and FIRST_VERSION, and gets its day counts through
 * Nagging.
 */
using System;
using System.CodeDom.Compiler;

namespace Modules.WinContext
{
    public class RegTaxFile
    {
        public string Name { get; set; }

        public int SeqNumber { get; set; }
    }

    public class SurveyInfo
    {
        public int Age { get; set; }

        public int Income { get; set; }

        public int MailList { get; set; }

        public int PurchasePlace { get; set; }

        public int Method { get; set; }

        public int Occupation { get; set; }

        public int Preparer { get; set; }

        public int Returns { get; set; }

        public int Store { get; set; }
    }

    public class RegistrationInfo
    {
        public string Address { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public string PostCode { get; set; }

        public string Prov { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string Name { get; set; }

        public string DayPhone { get; set; }

        public int Language { get; set; }

        public string DayPhoneExt { get; set; }

        public string DayPhoneArea { get; set; }

        public string NightPhone { get; set; }

        public string NightPhoneArea { get; set; }
    }

    /// <summary>
    /// SettingsProvider publishes each property as efile-name and checks Agent, AgentQ, Password,
    /// PasswordQ, Org and City to derive the CRA and MRQ values.
    /// </summary>
    public class EFileInfo
    {
        public string Agent { get; set; }

        public string AgentQ { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public int DoQuebec { get; set; }

        public int EFileMethod { get; set; }

        public string Email { get; set; }

        public string Fax { get; set; }

        public string Location { get; set; }

        public string Name { get; set; }

        public string Org { get; set; }

        public string Password { get; set; }

        public string PasswordQ { get; set; }

        public string Phone { get; set; }

        public string PostCode { get; set; }

        public int PrepType { get; set; }

        public int Prov { get; set; }

        public string Street { get; set; }

        public int hasCOIN { get; set; }

        public string COIN { get; set; }

        public string T1013Group { get; set; }

        public string T1013GroupName { get; set; }

        public string T1013Rep { get; set; }

        public string T1013BusNum { get; set; }

        public bool T1013Online { get; set; }
    }

    /// <summary>
    /// The virtual members let a subclass replace the values that the derived dates and versions
    /// are computed from.
    /// </summary>
    public class NaggingInfo
    {
        /// <summary>
        /// CanAccessInternet starts true; the other flags start false.
        /// </summary>
        public NaggingInfo()
        {
            CanAccessInternet = true;
        }

        public System.DateTime DateLastCheck { get; set; }

        public System.DateTime DateLastNag { get; set; }

        public System.DateTime DateFirstUse { get; set; }

        public bool CanAccessInternet { get; set; }

        public bool NeededOnAppStart { get; set; }

        public bool NeededOnFiling { get; set; }

        /// <summary>
        /// Always false here, unlike TT_PENDING and HRB_PENDING, which read Nagging.Configuration.
        /// </summary>
        public virtual bool NETFILE_PENDING
        {
            get
            { return false; }
        }

        public virtual bool TT_PENDING
        {
            get { return Nagging.Configuration.TT_PENDING; }
        }

        public virtual bool HRB_PENDING
        {
            get { return Nagging.Configuration.HRB_PENDING; }
        }

        public virtual System.DateTime CRA_OPEN_DATE
        {
            get { return Nagging.Configuration.CRA_OPEN_DATE; }
        }

        public virtual System.Version FIRST_VERSION
        {
            get { return Nagging.Configuration.FIRST_VERSION; }
        }

        public virtual int STALENESS_DAYS
        {
            get { return 7; }
        }

        public virtual System.DateTime? DateToday { get; set; }

        /// <summary>
        /// SettingsProvider fills this from the configured version when it is null, before
        /// publishing.
        /// </summary>
        public virtual System.Version ThisVersion { get; set; }

        /// <summary>
        /// Four days before CRA_OPEN_DATE; an open date on day 20 of a month gives day 16, and the
        /// date moves into the previous month when needed.
        /// </summary>
        public System.DateTime NETFILE_UP_PLANNED
        {
            get
            {
                return CRA_OPEN_DATE.AddDays(-4);
            }
        }

        /// <summary>
        /// This boundary and the two below use fixed April days in the year of CRA_OPEN_DATE,
        /// whatever month that date falls in.
        /// </summary>
        public System.DateTime LAST_POSSIBLE_UP
        {
            get
            {
                return new System.DateTime(CRA_OPEN_DATE.Year, 04, 20);
            }
        }

        public System.DateTime END_OF_SEASON
        {
            get
            {
                return new System.DateTime(CRA_OPEN_DATE.Year, 04, 30);
            }
        }

        public System.DateTime START_PEAK_SEASON
        {
            get
            {
                return new System.DateTime(CRA_OPEN_DATE.Year, 04, 1);
            }
        }

        /// <summary>
        /// The two-argument Version leaves Build and Revision undefined (-1), so for a
        /// FIRST_VERSION of 3.2.1 this gives 3.10, which compares lower than 3.10.0 or any 3.10
        /// build.
        /// </summary>
        public System.Version NETFILE_VERSION
        {
            get
            {
                return new System.Version(FIRST_VERSION.Major, 10); // do no set build & revision 
            }
        }

        /// <summary>
        /// Works like NETFILE_VERSION with minor 20, e.g. 3.20 for a FIRST_VERSION of 3.2.1.
        /// </summary>
        public System.Version FINAL_MAIN_VERSION
        {
            get
            {
                return new System.Version(FIRST_VERSION.Major, 20); // do no set build & revision
            }
        }

        /// <summary>
        /// Both day counts are computed by Nagging from this instance on every read, including when
        /// SettingsProvider reflects over the properties.
        /// </summary>
        public int DaysSinceLastNag
        {
            get
            {
                return Nagging.GetDaysSinceLastNag(this);
            }
        }

        public int DaysSinceLastUpdate
        {
            get
            {
                return Nagging.GetDaysSinceLastUpdate(this);
            }
        }
    }
}

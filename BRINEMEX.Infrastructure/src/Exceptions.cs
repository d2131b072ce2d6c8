/*
 * Defines exceptions that carry the tax type, year and filing of a failed operation, a read-only
 * snapshot of a data request, and a per-user Session that holds open filings. Session keeps its
 * filings in a dictionary keyed by filing ID behind a reader-writer lock. HasFiling and GetFiling
 * read under the shared lock, and StoreFiling and RemoveFiling write under the exclusive one.
 * ReturnRequest combines the session's user and language with a stored filing's type and year into
 * a DataRequest. A filing must therefore be stored first for the request to carry real tax data.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure
{
    public class FilingClosedException : Exception
    {
        public FilingClosedException()
        {
        }

        public FilingClosedException(string message)
            : base(message)
        {
        }

        public FilingClosedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor, so Message is the default exception text and
        /// the filing details live only in the properties.
        /// </summary>
        public FilingClosedException(TaxTypeEnum type, short year, Guid filingID)
            : this()
        {
            TaxType = type;
            TaxYear = year;
            FilingID = filingID;

        }

        public TaxTypeEnum TaxType { get; private set; }
        public short TaxYear { get; private set; }
        public Guid FilingID { get; private set; }
    }

    public class ImmutableRequest : BRINEMEX.Infrastructure.Interfaces.IDataRequest, IEquatable<BRINEMEX.Infrastructure.Interfaces.IDataRequest>
    {
        readonly Guid userID;
        readonly Guid filingID;
        readonly Enums.TaxTypeEnum taxType;
        readonly short taxYear;
        /// <summary>
        /// The four-argument constructor leaves these initial values in place, so a request built
        /// that way targets applicant 1 and plan 1 in English with no page.
        /// </summary>
        readonly short applicantID = 1, planID = 1;
        readonly Enums.LanguageEnum language = Enums.LanguageEnum.en;

        readonly Interfaces.IdentifierPath page;

        /// <summary>
        /// Unlike the DataRequest copy constructor, this one also takes the source's Page. Equals
        /// against the source returns true, since both classes compare the same fields.
        /// </summary>
        public ImmutableRequest(Interfaces.IDataRequest source)
        {
            this.userID = source.UserID;
            this.filingID = source.FilingID;
            this.taxType = source.TaxType;
            this.taxYear = source.TaxYear;
            this.applicantID = source.ApplicantID;
            this.planID = source.PlanID;
            this.page = source.Page;
            this.language = source.Language;
        }

        public ImmutableRequest(Guid user, Guid filing, TaxTypeEnum type, short year)
        {
            this.userID = user;
            this.filingID = filing;
            this.taxType = type;
            this.taxYear = year;
        }

        #region GETTERS AND SETTERS

        public Guid UserID { get { return userID; } }
        public Guid FilingID { get { return filingID; } }

        public TaxTypeEnum TaxType { get { return taxType; } }
        public short TaxYear { get { return taxYear; } }

        public short ApplicantID { get { return applicantID; } }
        public short PlanID { get { return planID; } }

        public Interfaces.IdentifierPath Page { get { return page; } }

        public LanguageEnum Language { get { return language; } }
        public string LanguageString { get { return language.ToString(); } }
        public string LanguageLetter { get { return language.ToString()[0].ToString(); } }

        /// <summary>
        /// The only member that can change after construction.
        /// </summary>
        public Interfaces.ISessionManager Session { get; set; }

        #endregion

        #region Iequatable

        public override int GetHashCode()
        {
            return FilingID.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Interfaces.IDataRequest);
        }

        public bool Equals(Interfaces.IDataRequest other)
        {
            if (other == null) return false;
            if (TaxType != other.TaxType || TaxYear != other.TaxYear) return false;
            if (ApplicantID != other.ApplicantID || PlanID != other.PlanID) return false;
            if (UserID.GetHashCode() != other.UserID.GetHashCode()) return false;
            if (!FilingID.Equals(other.FilingID)) return false;
            return true;
        }

        #endregion

        #region Context

        public object GetContext(string key)
        {
            return null;
        }

        public void SetContext(string key, object value)
        {

        }

        #endregion
    }

    public class Session : BRINEMEX.Infrastructure.Interfaces.ISession
    {
        readonly System.Threading.ReaderWriterLockSlim lockSession = new System.Threading.ReaderWriterLockSlim();

        protected Guid userID;
        protected Capabilities capabilties;
        protected Enums.LanguageEnum language;

        /// <summary>
        /// HasFiling, GetFiling, StoreFiling and RemoveFiling read and write this under
        /// lockSession.
        /// </summary>
        protected readonly Dictionary<Guid, BRINEMEX.Infrastructure.Interfaces.IFiling> filingDictionary = new Dictionary<Guid, BRINEMEX.Infrastructure.Interfaces.IFiling>();

        /// <summary>
        /// A null user ID is stored as Guid.Empty, the same as in UpdateUserID.
        /// </summary>
        public Session(Guid? userID, Enums.LanguageEnum lang, Capabilities capabilties)
        {
            this.userID = (userID != null) ? (Guid)userID : Guid.Empty;
            this.capabilties = capabilties;
            this.language = lang;
        }

        /// <summary>
        /// Later ReturnRequest calls pick up the new language; requests already built keep the old
        /// one.
        /// </summary>
        public void SetCulture(Enums.LanguageEnum lang)
        {
            this.language = lang;
        }

        public Capabilities Capabilities { get { return capabilties; } }
        public Guid UserID { get { return userID; } }

        public void UpdateUserID(Guid? newID)
        {
            userID = newID != null ? (Guid)newID : Guid.Empty;
        }

        public void SetCapabilities(Capabilities capabilties)
        {
            this.capabilties = capabilties;
        }

        public bool HasFiling(Guid filingID)
        {
            // The lock is entered inside the try, and finally checks IsReadLockHeld before
            // exiting. If EnterReadLock throws, for example on recursive entry, finally does not
            // try to release a lock this thread never took.
            try
            {
                lockSession.EnterReadLock();
                return filingDictionary.ContainsKey(filingID);
            }
            finally
            {
                if (lockSession.IsReadLockHeld) lockSession.ExitReadLock();
            }
        }

        public void StoreFiling(BRINEMEX.Infrastructure.Interfaces.IFiling filing)
        {
            try
            {
                lockSession.EnterWriteLock();
                // If a filing is already stored under the same ID, it is kept and the new one is
                // ignored, so storing twice is harmless.
                if (!filingDictionary.ContainsKey(filing.FilingID)) filingDictionary.Add(filing.FilingID, filing);
            }
            finally
            {
                if (lockSession.IsWriteLockHeld) lockSession.ExitWriteLock();
            }
        }

        public void RemoveFiling(Guid filingID)
        {
            try
            {
                lockSession.EnterWriteLock();
                // Removing an unknown ID does nothing.
                if (filingDictionary.ContainsKey(filingID)) filingDictionary.Remove(filingID);
            }
            finally
            {
                if (lockSession.IsWriteLockHeld) lockSession.ExitWriteLock();
            }
        }

        /// <summary>
        /// Reads under the read lock, like HasFiling.
        /// </summary>
        public BRINEMEX.Infrastructure.Interfaces.IFiling GetFiling(Guid id)
        {
            try
            {
                lockSession.EnterReadLock();
                if (!filingDictionary.ContainsKey(id)) return null;
                return filingDictionary[id];
            }
            finally
            {
                if (lockSession.IsReadLockHeld) lockSession.ExitReadLock();
            }
        }

        /// <summary>
        /// Applicant and plan keep DataRequest's default of 1. For an ID not in the session, the
        /// request still carries that ID but has TaxYear 0 and the TaxType enum's zero value, so a
        /// year of 0 marks a filing this session does not hold.
        /// </summary>
        public DataRequest ReturnRequest(Guid id)
        {
            var request = new DataRequest();

            var filing = GetFiling(id);

            request.UserID = userID;
            request.Language = this.language;

            if (filing != null)
            {
                request.FilingID = filing.FilingID;
                request.TaxType = filing.TaxType;
                request.TaxYear = filing.TaxYear;
            }
            else
            {
                request.FilingID = id;
                request.TaxYear = 0;
                request.TaxType = 0;
            }

            return request;
        }

        /// <summary>
        /// Asks each stored filing to release its own resources, then empties the dictionary so the
        /// session holds no filings afterwards.
        /// </summary>
        public void Cleanup()
        {
            foreach (var filing in filingDictionary.Values) filing.Cleanup();
            filingDictionary.Clear();
        }
    }

    public class SubscriptionException : Exception
    {
        public SubscriptionException()
        {
        }

        public SubscriptionException(string message)
            : base(message)
        {
        }

        public SubscriptionException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// As with FilingClosedException, the details go only to the properties and Message stays
        /// the default text. Date is kept exactly as the string passed in.
        /// </summary>
        public SubscriptionException(TaxTypeEnum type, short year, Guid filingID, string name, string date, string identifier, bool isFree)
            : this()
        {
            TaxType = type;
            TaxYear = year;
            FilingID = filingID;

            Name = name;
            Date = date;
            Identifier = identifier;

            IsFree = isFree;
        }

        public TaxTypeEnum TaxType { get; private set; }
        public short TaxYear { get; private set; }
        public Guid FilingID { get; private set; }

        public string Name { get; private set; }
        public string Date { get; private set; }
        public string Identifier { get; private set; }

        public bool IsFree { get; private set; }
    }

    public class SubscriptionsExceededException : Exception
    {
        public SubscriptionsExceededException()
        {
        }

        public SubscriptionsExceededException(string message)
            : base(message)
        {
        }

        public SubscriptionsExceededException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Carries only the filing's type, year and ID, with the default Message.
        /// </summary>
        public SubscriptionsExceededException(TaxTypeEnum type, short year, Guid filingID)
            : this()
        {
            TaxType = type;
            TaxYear = year;
            FilingID = filingID;
        }

        public TaxTypeEnum TaxType { get; private set; }
        public short TaxYear { get; private set; }
        public Guid FilingID { get; private set; }
    }
}

/*
 * Defines the request objects passed between layers. DataRequest carries a user, filing, tax type
 * and year, applicant, plan and language, plus a bag of named context values that is created on
 * first use. ClientRequest carries an action along with filing, applicant, plan and path data
 * taken from an earlier request. DataRequest equality and hashing centre on FilingID, so language,
 * page and context never affect whether two requests match. ClientRequests are chained by passing
 * the previous request as source, so position data carries forward while the action changes.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure
{
    public class DataRequest : IDataRequest, IEquatable<IDataRequest>
    {
        Guid userID, filingID;
        /// <summary>
        /// Applicant and plan start at 1, so the parameterless and two-argument constructors target
        /// the first applicant and the first plan.
        /// </summary>
        short applicantID = 1, planID = 1;
        TaxTypeEnum taxType; short taxYear;
        LanguageEnum language = LanguageEnum.en;

        IdentifierPath page;
         
        public DataRequest() { }

        public DataRequest(Guid user, Guid filing)
        {
            this.UserID = user;
            this.FilingID = filing;
        }

        public DataRequest(Guid user, Guid filing, TaxTypeEnum taxType, short taxYear)
        {
            this.UserID = user;
            this.FilingID = filing;
            this.TaxType = taxType;
            this.TaxYear = taxYear;
        }

        /// <summary>
        /// Copies the identity, language, tax and position fields. Page, Session and context values
        /// are not copied, so they start empty.
        /// </summary>
        public DataRequest(IDataRequest source)
        {
            this.userID = source.UserID;
            this.language = source.Language;
            this.filingID = source.FilingID;
            this.taxType = source.TaxType;
            this.taxYear = source.TaxYear;
            this.applicantID = source.ApplicantID;
            this.planID = source.PlanID;
        }

        #region GETTERS AND SETTERS

        public Guid UserID { get { return userID; } set { userID = value; } }
        public Guid FilingID { get { return filingID; } set { filingID = value; } }

        public TaxTypeEnum TaxType { get { return taxType; } set { taxType = value; } }
        public short TaxYear { get { return taxYear; } set { taxYear = value; } }

        public short ApplicantID { get { return applicantID; } set { applicantID = value; } }
        public short PlanID { get { return planID; } set { planID = value; } }

        public IdentifierPath Page { get { return page; } set { page = value; } }

        public LanguageEnum Language { get { return language; } set { language = value; } }
        public string LanguageString { get { return language.ToString(); } }
        /// <summary>
        /// First character of the enum name, for example en gives "e".
        /// </summary>
        public string LanguageLetter { get { return language.ToString()[0].ToString(); } }

        public ISessionManager Session { get; set; }

        #endregion

        /// <summary>
        /// Builds a new request with this one's identity and tax fields but the given applicant and
        /// plan, both 1 when omitted. Page and context are left empty.
        /// </summary>
        public DataRequest CopyOf(short app = 1, byte plan = 1)
        {
            return new DataRequest()
            {
                UserID = userID,
                Language = language,
                FilingID = filingID,
                TaxType = taxType,
                TaxYear = taxYear,
                ApplicantID = app,
                PlanID = plan
            };
        }

        #region Iequatable

        /// <summary>
        /// Hashing on FilingID alone stays consistent with Equals, because any two equal requests
        /// must share a FilingID.
        /// </summary>
        public override int GetHashCode()
        {
            return FilingID.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IDataRequest);
        }
        
        /// <summary>
        /// Accepts any IDataRequest, so a DataRequest and an ImmutableRequest with matching fields
        /// compare equal. Language, Page, Session and context play no part.
        /// </summary>
        public bool Equals(IDataRequest other)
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

        /// <summary>
        /// Created by the first SetContext call. Until then, lookups return null without
        /// allocating.
        /// </summary>
        Dictionary<string, object> context;

        /// <summary>
        /// Returns null both for a missing key and for a key stored with null, so the two cases
        /// look the same. Before the first SetContext, any key, even null, yields null instead of
        /// an exception.
        /// </summary>
        public object GetContext(string key)
        {
            if (context == null) return null;

            object val;
            if (context.TryGetValue(key, out val)) return val;
            else return null;
        }

        public void SetContext(string key, object value)
        {
            if (context == null) context = new Dictionary<string, object>();

            if (context.ContainsKey(key)) context[key] = value;
            else context.Add(key, value);
        }

        #endregion
    }

    public class ClientRequest : IClientRequest
    {
        /// <summary>
        /// With no source, the request targets Guid.Empty, applicant 0, plan 0 and Primary true.
        /// Sequence is never copied and starts at 0.
        /// </summary>
        public ClientRequest(AsyncAction action, IClientRequest source = null)
        {
            Action = action;

            FilingID = (source != null) ? source.FilingID : Guid.Empty;
            ApplicantID = (source != null) ? source.ApplicantID : (short)0;
            PlanID = (source != null) ? source.PlanID : (short)0;
            Primary = (source != null) ? source.Primary : true;

            Toc = source != null ? source.Toc : null;
            KW = source != null ? source.KW : null;
        }

        public Guid FilingID { get; set; }
        public AsyncAction Action { get; private set; }

        public int Sequence { get; set; }

        public short ApplicantID { get; set; }
        public short PlanID { get; set; }
        public bool Primary { get; set; }

        public IdentifierPath Toc { get; set; }
        public IdentifierPath KW { get; set; }
    }
}

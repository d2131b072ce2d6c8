namespace BRINEMEX.Infrastructure.Interfaces {

    using System;
    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;

    /// <summary>
    /// Data request.
    /// </summary>
    /// <remarks>
    /// Request object is provided to client consumers to easily
    /// distinguish the ownership, validation and type (US, CA, ON).
    /// </remarks>
    public interface IDataRequest : IEquatable<IDataRequest> {
        /// <summary>
        /// The user ID is part of each request so that ownership can be checked per call.
        /// </summary>
        Guid UserID { get; }
        Guid FilingID { get; }

        /// <summary>
        /// Together with TaxYear, this selects which form library applies to the request.
        /// </summary>
        TaxTypeEnum TaxType { get; }
        short TaxYear { get; }
        /// <summary>
        /// Applicant and plan IDs are shorts, matching IPlanData and IApplicantData.
        /// </summary>
        short ApplicantID { get; }
        short PlanID { get; }
        /// <summary>
        /// Identifies the page the request works on, as a path.
        /// </summary>
        IdentifierPath Page { get; }

        /// <summary>
        /// One language exposed three ways: as the enum, as a full string and as a single letter.
        /// </summary>
        LanguageEnum Language { get; }
        string LanguageString { get; }
        string LanguageLetter { get; }

        /// <summary>
        /// Per-request key-value store for passing extra state between handlers.
        /// </summary>
        object GetContext(string key);

        void SetContext(string key, object value);

        /// <summary>
        /// Settable, so a handler can attach or replace the session on an existing request.
        /// </summary>
        ISessionManager Session { get; set; }
    }
}

/*
 * Stored form of a filing: ID, tax type and year, version, previous and next filing links,
 * timestamps and applicant records. Unlike IFiling, it carries no locks or live state, and Version
 * is read-only here.
 */
namespace BRINEMEX.Infrastructure.Interfaces {

    using System;
    using System.Collections.Generic;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;

    /// <summary>
    /// Filing object the IDataProvider uses.
    /// </summary>
    public interface IFilingData {
        Guid FilingID { get; }
        TaxTypeEnum TaxType { get; }
        short TaxYear { get; }

        string Version { get; }
        Guid? PrevFilingID { get; set; }
        Guid? NextFilingID { get; set; }

        DateTime DateCreated { get; }
        DateTime DateModified { get; set; }

        IEnumerable<IApplicantData> GetApplicants { get; }
    }
}

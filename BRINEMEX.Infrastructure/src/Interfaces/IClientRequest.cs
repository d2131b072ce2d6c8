/*
 * Client request: an async action plus the filing, sequence number, applicant, plan, primary flag
 * and the Toc and KW paths it targets.
 */
namespace BRINEMEX.Infrastructure.Interfaces {

    using System;

    public interface IClientRequest {
        AsyncAction Action { get; }

        Guid FilingID { get; }
        int Sequence { get; }

        short ApplicantID { get; }
        short PlanID { get; }
        bool Primary { get; }

        IdentifierPath Toc { get; }
        IdentifierPath KW { get; }
    }
}

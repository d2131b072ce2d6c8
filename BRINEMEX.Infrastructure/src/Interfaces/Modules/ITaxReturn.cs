/*
 * Result of RenderReturn: applicant and plan IDs plus the rendered forms.
 */
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces.Modules
{
    public interface ITaxReturn
    {
        short ApplicantID { get; }
        short PlanID { get; }
        IEnumerable<ITaxForm> GetTaxForms { get; }
    }
}

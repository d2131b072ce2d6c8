using System.Linq;
using System.Collections.Generic;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
namespace BRINEMEX.DDM.Evaluation.Diagnostics
{
    /// <summary>
    /// Diagnostic reported when there is no data to evaluate; created only through Empty.
    /// </summary>
    internal class EmptyDataDiagnostic : BRINEMEX.Infrastructure.DDM.IDiagnostic
    {
 
     protected EmptyDataDiagnostic() : base()
        {
        }
        public static BRINEMEX.Infrastructure.DDM.IDiagnostic Empty
        {
            get
            {
                // A new instance on each access, not a shared singleton.
                return new EmptyDataDiagnostic();
            }
        }

        /// <summary>
        /// Gets ApplicantID
        /// </summary>
        public int ApplicantID
        {
            get
            {
                // Not tied to any applicant; location, arguments and jurisdiction are left null.
                return 0;
            }
        }

        /// <summary>
        /// Gets the Descriptor Id
        /// </summary>
        public string DescriptorId
        {
            get
            {
                // The descriptor ID is looked up by resource key on every read rather than being
                // fixed.
                return BRINEMEX.Infrastructure.Resolver.Get("DDMStrings.EmptyDataDiagnostic");
            }
        }

        /// <summary>
        /// Gets the diagnostic Location.
        /// </summary>
        public ILocation GetLocation { get; }

        /// <summary>
        /// Gets the diagnostic arguments.
        /// </summary>
        public object[] Arguments { get; }

        /// <summary>
        /// Gets the diagnostic TaxJurisdiction.
        /// </summary>
        public TaxJurisdiction? Jurisdiction
        {
            get;
        }

        /// <summary>
        /// Gets Actions
        /// </summary>
        public IEnumerable<IDiagnosticAction> GetActions
        {
            get
            {
                // No actions are offered for this diagnostic.
                return Enumerable.Empty<IDiagnosticAction>();
            }
        }
    }
}

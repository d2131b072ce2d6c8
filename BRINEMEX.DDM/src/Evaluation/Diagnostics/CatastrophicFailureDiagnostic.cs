/*
 * Diagnostic for an unexpected failure. It always reports descriptor "DS001" and applicant 0,
 * carries the exception message as its only argument and offers no actions. Location and
 * jurisdiction are never assigned here, so both read as null.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using System.Linq;
namespace BRINEMEX.DDM.Evaluation.Diagnostics
{
    internal class CatastrophicFailureDiagnostic : BRINEMEX.Infrastructure.DDM.IDiagnostic
    {
        /// <summary>
        /// Delegates with a null exception, which yields an empty-string argument.
        /// </summary>
        public CatastrophicFailureDiagnostic() : this(default(Exception))
        {
        }
        public CatastrophicFailureDiagnostic(Exception ex)
        {
            // A one-element array is kept, and Arguments hands out this same instance, so changes
            // a caller makes to it show in later reads.
            _Arguments = new string[] { ex != null ? ex.Message : string.Empty };
        }

        /// <summary>
        /// Gets ApplicantID
        /// </summary>
        public int ApplicantID
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Gets the Descriptor Id
        /// </summary>
        public string DescriptorId { get; } = "DS001";

        /// <summary>
        /// Gets the diagnostic Location.
        /// </summary>
        public ILocation GetLocation { get; }

        private readonly object[] _Arguments;
        /// <summary>
        /// Gets the diagnostic arguments.
        /// </summary>
        public object[] Arguments
        {
            get
            {
                return _Arguments;
            }
        }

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

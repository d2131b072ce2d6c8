/*
 * Represents a diagnostic that carries only an applicant ID, a descriptor ID and a location, with
 * no arguments or actions. When no location is given, it builds one from the applicant ID.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.DDM.Evaluation.Diagnostics
{
	/// <summary>
	/// Simple informational diagnostic with no supporting actions or diagnostic arguments.
	/// </summary>
	internal class SimpleMessageDiagnostic : IDiagnostic
	{
		/// <summary>
		/// Passes a null location, so the other constructor builds the default location.
		/// </summary>
		internal SimpleMessageDiagnostic(short applicantID, string descriptorID)
            : this(applicantID, descriptorID, null)
		{ }

        /// <summary>
        /// Arguments returns this same empty array on every read.
        /// </summary>
        private readonly object[] _Arguments = new object[0];

        internal SimpleMessageDiagnostic(short applicantID, string descriptorID, ILocation location)
		{
			ApplicantID = applicantID;
			DescriptorId = descriptorID;

            // A null location falls back to one built from the applicant ID alone.
            GetLocation = location 
                ?? DiagnosticLocationBuilder.Builder
                   .SetApplicantID(applicantID)
                   .BuildLocation();
		}

        public int ApplicantID { get; private set; }

        public string DescriptorId { get; private set; }

        public object[] Arguments => _Arguments;

        /// <summary>
        /// Never assigned here, so it stays null.
        /// </summary>
        public TaxJurisdiction? Jurisdiction { get; private set; }

        /// <summary>
        /// Illegal or Warning Diagnostics Actions
        /// </summary>
        public IEnumerable<IDiagnosticAction> GetActions => Enumerable.Empty<IDiagnosticAction>();

        public ILocation GetLocation { get; private set; }
    }
}

/*
 * Describes one diagnostic raised during a calculation: the applicant and jurisdiction it applies
 * to, a descriptor id, a location given by an xLocation, and argument values, all exposed through
 * IDiagnostic.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable.Common;

namespace BRINEMEX.Portable.Calc
{
    [DataContract]
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    public class xCalcDiagnostic : IDiagnostic
    {
        /// <summary>
        /// Defaults to applicant 0 and the Federal jurisdiction, with an empty argument array so
        /// that Arguments can be enumerated without a null check.
        /// </summary>
        public xCalcDiagnostic()
        {
            ApplicantID = 0;
            Jurisdiction = TaxJurisdiction.Federal;
            Arguments = new object[] { };
            Actions = null;
        }

        [DataMember]
        public int ApplicantID { get; set; }
        [DataMember]
        public string DescriptorId { get; set; }
        [DataMember]
        public TaxJurisdiction? Jurisdiction { get; set; }
        [DataMember]
        public xLocation Location { get; set; }
        [DataMember]
        public object[] Arguments { get; set; }
        [DataMember]
        public object[] Actions { get; set; }


        [IgnoreDataMember]
        public ILocation GetLocation { get { return Location; } }
        [IgnoreDataMember]
        public IEnumerable<IDiagnosticAction> GetActions { get { return null; } }

        /// <summary>
        /// The debugger shows this text unquoted in place of the object, and a null DescriptorId
        /// shows as an empty string.
        /// </summary>
        [IgnoreDataMember]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DebuggerDisplay => DescriptorId ?? "";
    }
}

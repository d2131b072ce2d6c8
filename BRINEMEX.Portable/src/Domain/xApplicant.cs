/*
 * Holds one applicant as a data contract with no logic of its own: every property is a serialized
 * member, and the plans travel as a concrete List<xPlan> while callers that go through
 * IApplicantData see them as IPlanData.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Domain
{
    /// <summary>
    /// Serializable applicant of a filing, keyed by ApplicantID, holding its plans.
    /// </summary>
    [DataContract]
    [Serializable]
    public class xApplicant : IApplicantData
    {
        [DataMember]
        public Guid GlobalID { get; set; }
        [DataMember]
        public short ApplicantID { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Ident { get; set; }
        [DataMember]
        public string Date { get; set; }
        [DataMember]
        public bool IsRemoved { get; set; }
        [DataMember]
        public DateTime DateCreated { get; set; }
        [DataMember]
        public DateTime DateModified { get; set; }

        [DataMember]
        public List<xPlan> Plans { get; set; }

        /// <summary>
        /// Returns the Plans list itself, not a copy, and is null whenever Plans is;
        /// IgnoreDataMember keeps the plans from being serialized a second time.
        /// </summary>
        [IgnoreDataMember]
        public IEnumerable<IPlanData> GetPlans { get { return Plans; } }
    }
}

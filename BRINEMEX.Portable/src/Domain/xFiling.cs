/*
 * Serializable record of one filing, exposed through IFilingData: its ID, tax type and year,
 * version, the IDs of the previous and next filings, creation and change times, and its
 * applicants. GetApplicants returns the same list object as Applicants, typed for interface
 * callers.
 */
namespace BRINEMEX.Portable.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Infrastructure.Enums;
    using Infrastructure.Interfaces;

    [Serializable]
    [DataContract]
    public class xFiling : IFilingData
    {
        /// <summary>
        /// Version and both filing links start as null. Applicants also stays null until it is
        /// assigned.
        /// </summary>
        public xFiling()
        {
            this.Version = null;
            this.PrevFilingID = null;
            this.NextFilingID = null;
        }


        [DataMember]
        public Guid FilingID { get; set; }

        [DataMember]
        public TaxTypeEnum TaxType { get; set; }

        [DataMember]
        public short TaxYear { get; set; }

        [DataMember]
        public String Version { get; set; }

        [DataMember]
        public Guid? PrevFilingID { get; set; }

        [DataMember]
        public Guid? NextFilingID { get; set; }

        [DataMember]
        public DateTime DateCreated { get; set; }

        [DataMember]
        public DateTime DateModified { get; set; }

        [DataMember]
        public List<xApplicant> Applicants { get; set; }

        /// <summary>
        /// Left out of the contract so the applicants are serialized only once, through Applicants.
        /// It is null whenever Applicants is null.
        /// </summary>
        [IgnoreDataMember]
        public IEnumerable<IApplicantData> GetApplicants => Applicants;
    }
}

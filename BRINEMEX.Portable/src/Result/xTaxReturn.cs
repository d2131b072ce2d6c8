/*
 * Serializable tax return for one applicant and plan, holding its forms. GetTaxForms hands
 * interface callers the same list and is not serialized.
 */
namespace BRINEMEX.Portable.Result
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Infrastructure.Interfaces.Modules;

    [DataContract]
    public class xTaxReturn : ITaxReturn
    {
        [DataMember]
        public short ApplicantID { get; set; }

        [DataMember]
        public short PlanID { get; set; }

        [DataMember]
        public List<xTaxForm> TaxForms { get; set; }

        [IgnoreDataMember]
        public IEnumerable<ITaxForm> GetTaxForms => TaxForms;
    }
}

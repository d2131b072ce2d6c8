/*
 * Describes a plan by name and path, with optional tax type, year, filing, applicant and plan. A
 * null in any property means that value is unset, and the constructor leaves every property null.
 */
using System;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure
{
    public class PlanDescriptor
    {
        public PlanDescriptor()
        {
            Name = null;

            Path = null;
            TaxType = null;
            TaxYear = null;

            FilingID = null;
            ApplicantID = null;
            PlanID = null;
        }
        
        public string Name { get; set; }

        public string Path { get; set; }
        public TaxTypeEnum? TaxType { get; set; }
        public short? TaxYear { get; set; }

        public Guid? FilingID { get; set; }
        public int? ApplicantID { get; set; }
        public short? PlanID { get; set; }
        
    }
}

/*
 * One include or exclude entry for RLC: a RelevanceType tag plus a boxed enum value that RLC casts
 * back according to that tag.
 */
using System;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Utilities.Tools
{
    public class RelevancePart : IRelevancePart
    {
        private readonly RelevanceType type;
        private readonly object value;

        public RelevancePart(RelevanceType type, object value)
        {
            this.type = type;

            // Each cast re-boxes value as the enum matching type, so RLC's Value.Equals checks and
            // casts see that enum; a RelevanceType outside these cases leaves Value null.
            switch (type)
            {
                case RelevanceType.Jur:
                    this.value = (TaxJurisdiction)value;
                    break;
                case RelevanceType.Applicant:
                    this.value = (ApplicantType)value;
                    break;
                case RelevanceType.Structure:
                    this.value = (StructureType)value;
                    break;
            }
        }

        public RelevanceType Type => this.type;

        public object Value => this.value;
    }
}

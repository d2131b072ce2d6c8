/*
 * Holds the applicant, tax jurisdictions and structure types that RLC.CheckContext tests a
 * relevance rule against. Both constructors sort a loose params list by runtime type into
 * jurisdiction and structure lists and store them as arrays. The second starts from a copy of an
 * existing context and appends to it, so contexts can be extended step by step.
 */
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Utilities.Tools
{
    public class RelevanceContext : IRelevanceContext
    {
        private readonly IEnumerable<TaxJurisdiction> jurisdictions;
        private readonly IEnumerable<StructureType> structures;
        private readonly ApplicantType applicant;

        public RelevanceContext(ApplicantType app, params object[] arr)
        {
            this.applicant = app;
            var jurs = new List<TaxJurisdiction>();
            var sts = new List<StructureType>();

            // Items that are neither TaxJurisdiction nor StructureType are skipped without error,
            // and duplicates are kept.
            foreach(var item in arr)
            {
                if (item is TaxJurisdiction)
                {
                    jurs.Add((TaxJurisdiction)item);
                    continue;
                }

                if (item is StructureType)
                {
                    sts.Add((StructureType)item);
                }
            }

            // Copying to arrays means the exposed sequences are fixed once the constructor
            // returns.
            this.jurisdictions = jurs.ToArray();
            this.structures = sts.ToArray();
        }

        public RelevanceContext(IRelevanceContext source, params object[] arr)
        {
            this.applicant = source.Applicant;
            var jurs = new List<TaxJurisdiction>();
            var sts = new List<StructureType>();
            // The source's values come first, so the new jurisdiction list is the source's
            // jurisdictions followed by any added from arr.
            jurs.AddRange(source.Jurisdictions);
            sts.AddRange(source.Structures);

            foreach (var item in arr)
            {
                if (item is TaxJurisdiction)
                {
                    jurs.Add((TaxJurisdiction)item);
                    continue;
                }

                if (item is StructureType)
                {
                    sts.Add((StructureType)item);
                }
            }

            this.jurisdictions = jurs.ToArray();
            this.structures = sts.ToArray();
        }

        public ApplicantType Applicant => this.applicant;

        public IEnumerable<TaxJurisdiction> Jurisdictions => this.jurisdictions;

        public IEnumerable<StructureType> Structures => this.structures;
    }
}

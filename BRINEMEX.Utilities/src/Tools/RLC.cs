using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Utilities.Tools
{
    /// <summary>
    /// Include and exclude rules per category. Within a category an exclusion hit wins, and no
    /// includes means anything passes.
    /// </summary>
    public class RLC : IRelevance
    {
        private readonly IEnumerable<IRelevancePart> includes;
        private readonly IEnumerable<IRelevancePart> excludes;

        private readonly bool _null;

        public RLC(IEnumerable<IRelevancePart> includes, IEnumerable<IRelevancePart> excludes = null)
        {
            this.includes = (includes != null) ? includes : Enumerable.Empty<IRelevancePart>();
            this.excludes = (excludes != null) ? excludes : Enumerable.Empty<IRelevancePart>();

            // Computed once at construction, so the include and exclude sequences are expected not
            // to change afterwards.
            _null = (!this.Includes.Any() && !this.Excludes.Any());
        }

        public IEnumerable<IRelevancePart> Includes => includes;

        public IEnumerable<IRelevancePart> Excludes => excludes;

        public bool Null => _null;

        public bool CheckContext(IRelevanceContext check)
        {
            // No context means nothing restricts relevance, so everything passes.
            if (check == null)
            {
                return true;
            }

            // All three categories must pass; the first failure ends the check.
            if (!this.CheckApplicant(check.Applicant))
            {
                return false;
            }

            if (!this.CheckJurs(check.Jurisdictions))
            {
                return false;
            }

            if (!this.CheckStructures(check.Structures))
            {
                return false;
            }

            return true;
        }

        public bool CheckApplicant(ApplicantType? check)
        {
            // enumerate the lists matching the desired return
            var iUsed = includes.Where(q => q.Type == RelevanceType.Applicant);

            // case (1) : i'm null, there are no applicants in the participant
            if (!check.HasValue)
            {
                return !iUsed.Any();
            }

            // case (2) : they have an exclusion hit
            if (excludes.Any(q => q.Type == RelevanceType.Applicant && q.Value.Equals(check)))
            {
                return false;
            }

            // finally, run thru the inclusive matches
            bool foundNoMatches = true;
            foreach (IRelevancePart i in iUsed)
            {
                var jur = (ApplicantType)i.Value;
                if (check == jur)
                {
                    return true;
                }

                // else no match found
                foundNoMatches = false;
            }

            return foundNoMatches;
        }

        public bool CheckJur(TaxJurisdiction? check)
        {
            // enumerate the lists matching the desired return
            var iUsed = includes.Where(q => q.Type == RelevanceType.Jur);

            // case (1) : i'm null, there are no jurs in the participant
            if (!check.HasValue)
            {
                return !iUsed.Any();
            }

            // case (2) : they have an exclusion hit
            if (excludes.Any(q => q.Type == RelevanceType.Jur && q.Value.Equals(check)))
            {
                return false;
            }

            // finally, run thru the inclusive matches
            bool foundNoMatches = true;
            foreach (IRelevancePart i in iUsed)
            {
                var jur = (TaxJurisdiction)i.Value;
                if (check == jur)
                {
                    return true;
                }

                // else no match found
                foundNoMatches = false;
            }

            return foundNoMatches;
        }

        public bool CheckJurs(IEnumerable<TaxJurisdiction> array)
        {
            // enumerate the lists matching the desired return
            var iUsed = includes.Where(q => q.Type == RelevanceType.Jur);

            // case (1) : they're null, return if the config was empty as well (empty config)
            if (!array.Any())
            {
                return !iUsed.Any();
            }

            // case (2) : they have an exclusion hit
            foreach (var check in array)
            {
                // The context is rejected if any of its jurisdictions is excluded.
                if (excludes.Any(q => q.Type == RelevanceType.Jur && q.Value.Equals(check)))
                {
                    return false;
                }
            }

            bool foundNoMatches = true;
            foreach (IRelevancePart i in excludes.Where(q => q.Type == RelevanceType.Jur))
            {
                var jur = (TaxJurisdiction)i.Value;
                if (array.Any(q => q == jur))
                {
                    return false;
                }
            }

            // finally, run thru the inclusive matches
            foundNoMatches = true;
            // One shared jurisdiction is enough to pass. Example: includes {A, B} and context {B,
            // C} passes, while context {C} fails.
            foreach (IRelevancePart i in iUsed)
            {
                var jur = (TaxJurisdiction)i.Value;
                if (array.Any(q => q == jur))
                {
                    return true;
                }

                // else no match found
                foundNoMatches = false;
            }

            return foundNoMatches;
        }

        public bool CheckStructure(StructureType? check)
        {
            // enumerate the lists matching the desired return
            var iUsed = includes.Where(q => q.Type == RelevanceType.Structure);

            // case (1) : they're null, there is no source context and there are no configured structure rels
            if (!check.HasValue)
            {
                return !iUsed.Any();
            }

            // case (2) : they have an exclusion hit
            if (excludes.Any(q => q.Type == RelevanceType.Structure && q.Value.Equals(check)))
            {
                return false;
            }

            // finally, run thru the inclusive matches
            bool foundNoMatches = true;
            foreach (IRelevancePart i in iUsed)
            {
                var st = (StructureType)i.Value;
                if (check == st)
                {
                    return true;
                }

                // else no match found
                foundNoMatches = false;
            }

            return foundNoMatches;
        }

        public bool CheckStructures(IEnumerable<StructureType> array)
        {
            // enumerate the lists matching the desired return
            var iUsed = includes.Where(q => q.Type == RelevanceType.Structure);

            // case (1) : they're null, there is no source context and there are no configured structure rels
            if (!array.Any())
            {
                return !iUsed.Any();
            }

            // case (2) : they have an exclusion hit
            foreach(IRelevancePart i in excludes.Where(q => q.Type == RelevanceType.Structure))
            {
                var st = (StructureType)i.Value;
                // The context is rejected if any of its structures is excluded, even when other
                // structures are included.
                if (array.Any(q => q == st))
                {
                    return false;
                }
            }

            // finally, run thru the inclusive matches
            bool foundNoMatches = true;
            // With no structure includes configured, every structure that is not excluded passes.
            foreach (IRelevancePart i in iUsed)
            {
                var st = (StructureType)i.Value;
                if (array.Any(q => q == st))
                {
                    return true;
                }

                // else no match found
                foundNoMatches = false;
            }

            return foundNoMatches;
        }
    }
}

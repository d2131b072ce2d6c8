/*
 * Null-object IRelevance: one shared instance with no include or exclude parts, Null reporting
 * true, and every check passing.
 */
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure
{
	public class EmptyRLC : IRelevance
	{
		/// <summary>
		/// Created once when the type initialises; callers share Instance, and the class holds no
		/// state.
		/// </summary>
		private static readonly EmptyRLC instance = new EmptyRLC();
		public static EmptyRLC Instance { get { return instance; } }

		public IEnumerable<IRelevancePart> Includes { get { return Enumerable.Empty<IRelevancePart>(); } }

		public IEnumerable<IRelevancePart> Excludes { get { return Enumerable.Empty<IRelevancePart>(); } }

		public bool Null { get { return true; } }

		/// <summary>
		/// Each check returns true for any argument, null included, so nothing is ever filtered
		/// out.
		/// </summary>
		public bool CheckContext(IRelevanceContext check) { return true; }
		public bool CheckJur(TaxJurisdiction? check) { return true; }
		public bool CheckApplicant(ApplicantType? check) { return true; }
		public bool CheckStructure(StructureType? check) { return true; }
	}
}

/*
 * Merges an incoming tree of structure records (rhs) into an existing tree of items (lhs), and
 * scores how closely two such trees correspond. Both sides are grouped by identifier under
 * MatchingIdentifierComparer. Within each group every lhs/rhs pair is scored, and pairs are then
 * taken greedily in the pairing set's sort order, with each index used at most once. Matched pairs
 * are merged field by field and their children are blended recursively; unpaired rhs records are
 * carried over and unpaired lhs items are not emitted. The weight path mirrors the blend path but
 * sums Bayes-factor weights instead of building records, and both paths gate every pair on page
 * and enum-value match levels first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Extensions;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable.Data;
using static BRINEMEX.Portable.CommonPort;
using static BRINEMEX.Portable.DataPort;

namespace BRINEMEX.IO.DataIntegration
{
	public static partial class ProbabilisticStructureLinkage
	{
		/// <summary>
		/// Trace source used only by the DEBUG-conditional helpers at the end of the class; with
		/// DEBUG undefined, calls to those helpers are removed, so nothing is written.
		/// </summary>
		static readonly TraceSource _ts = new TraceSource("PSL");

		/// <summary>
		/// Entry point for blending. It returns an empty sequence when rhs is null or empty,
		/// returns rhs unchanged when lhs is null or empty, and otherwise blends group by group. An
		/// identifier present only in lhs gets an empty rhs group, so BlendMatchedByIdentifier
		/// returns nothing for it and that lhs item is absent from the result.
		/// </summary>
		public static IEnumerable<IStructureData> BlendMisc(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureData> rhs, IDataIntegrationContext integrationContext)
		{
			List<IStructureData> blend = null;

			if (rhs != null && rhs.Any())
			{
				if (blend == null) blend = new List<IStructureData>();

				if (lhs != null && lhs.Any())
				{
					// Lookups key on identifiers that are equal under MatchingIdentifierComparer;
					// indexing a lookup with a key it lacks returns an empty sequence, which is
					// how one-sided identifiers reach the blend step.
					var lkgs = lhs.ToLookup(l => l.ID, new MatchingIdentifierComparer());
					var rkgs = rhs.ToLookup(r => r.GetID, new MatchingIdentifierComparer());

					// Assumption: no repeated LHS identifier
					// Assumption: no repeated RHS identifier
					foreach (var kg in EnumerateDistinctIdentifiers(lhs, rhs))
					{
						TraceCurrentIdentifier(kg);

						// Each kg comes from EnumerateDistinctIdentifiers in lhs-then-rhs order,
						// so output groups follow the first appearance of each identifier.
						blend.AddRange(BlendMatchedByIdentifier(lkgs[kg], rkgs[kg], integrationContext));
					}
				}
				else
				{
					// Import missing parent
					blend.AddRange(rhs);
				}
			}

			return blend ?? Enumerable.Empty<IStructureData>();
		}

		/// <summary>
		/// Blends one identifier group and throws InvalidOperationException when
		/// AllMatchedByIdentifier fails. Every rhs/lhs pair whose probability reaches
		/// NumberTable.MatchProbabilityThreshold becomes a candidate. Candidates are visited in the
		/// SortedSet's order, and a pair is accepted only if neither of its indices was taken
		/// earlier. Accepted pairs are merged by BlendImpl, leftover rhs records are appended, and
		/// leftover lhs items are dropped.
		/// </summary>
		static IEnumerable<IStructureData> BlendMatchedByIdentifier(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureData> rhs, IDataIntegrationContext integrationContext)
		{
			if (!AllMatchedByIdentifier(lhs, rhs)) throw new InvalidOperationException(nameof(BlendMatchedByIdentifier));

			List<IStructureData> blend = null;

			if (rhs != null && rhs.Any())
			{
				if (blend == null) blend = new List<IStructureData>();

				if (lhs != null && lhs.Any())
				{
					var ary_l = lhs.ToArray(); // Importing takes very long. that's why we need to copy the collection into an array.
					var ary_r = rhs.ToArray(); // Importing takes very long. that's why we need to copy the collection into an array.

					var matchPairings = new SortedSet<ProbabilisticMatchPairing>();

					for (int index_r = 0; index_r < ary_r.Length; index_r++)
					{
						for (int index_l = 0; index_l < ary_l.Length; index_l++)
						{
							double p2 = CalculateMatchProbabilityOfIdentified(ary_l[index_l], ary_r[index_r], integrationContext);

							if (p2 >= NumberTable.MatchProbabilityThreshold) matchPairings.Add(new ProbabilisticMatchPairing(index_l, index_r) { MatchProbability = p2 });
						}
					}

					var usedFlag_l = new BitArray(ary_l.Length, false);
					var usedFlag_r = new BitArray(ary_r.Length, false);

					// Greedy one-to-one selection: if (l0,r0) and (l1,r0) both qualify, whichever
					// sorts first claims r0. The other is then skipped because r0 is already
					// flagged, which leaves l1 unmatched.
					foreach (var pairing in matchPairings)
					{
						if (!usedFlag_l[pairing.LIndex] && !usedFlag_r[pairing.RIndex])
						{
							usedFlag_l[pairing.LIndex] = usedFlag_r[pairing.RIndex] = true;

							blend.Add(BlendImpl(ary_l[pairing.LIndex], ary_r[pairing.RIndex], integrationContext));
						}
					}

					// Every rhs record that no pair claimed is passed through as the original
					// IStructureData instance, not copied.
					for (int j = 0; j < ary_r.Length; j++)
					{
						if (!usedFlag_r[j]) blend.Add(ary_r[j]);
					}
				}
				else
				{
					// Import missing parent
					blend.AddRange(rhs);
				}
			}

			return blend ?? Enumerable.Empty<IStructureData>();
		}
	}

	public static partial class ProbabilisticStructureLinkage
	{
		/// <summary>
		/// Sums the evidence weight for one lhs/rhs pair without the prior. It gives zero when
		/// identifiers differ, the NoMatch partial weight when the page or enum level rules the
		/// pair out, and otherwise page plus own-value plus children weight. The children term
		/// calls CalculatePartialWeightMisc, which calls back into this method through
		/// CalculateOptimalWeightOfIdentified, so the score recurses down both trees.
		/// </summary>
		internal static double CalculatePartialWeightOfIdentified(IStructureItem lhs, IStructureData rhs, IDataIntegrationContext integrationContext)
		{
			var weight = 0D;

			if (MatchedByIdentifier(lhs, rhs))
			{
				IDT.Print(lhs.ID);
				IDT.Print(rhs.GetID);

				var matchLevel = GetPageMatchLevel(lhs, rhs, integrationContext);

				if (matchLevel > MatchLevel.NoMatch)
				{
					var enumValueMatchLevel = GetEnumValueMatchLevel(lhs, rhs, integrationContext);

					if (enumValueMatchLevel == null || enumValueMatchLevel > MatchLevel.NoMatch)
					{
						var pageWeight = CalculatePageWeight(matchLevel, integrationContext);
						var ownWeight = CalculatePartialWeight(lhs.Values, rhs.GetValues, integrationContext);
						var childrenWeight = CalculatePartialWeightMisc(lhs.Children, rhs.GetChildren, integrationContext);

						weight = pageWeight + ownWeight + childrenWeight;
					}
					else
					{
						// If the enum value is negatively matched. the whole thing is no match.
						weight = CalculatePartialWeight(MatchLevel.NoMatch);
					}
				}
				else
				{
					// If the page is negatively matched. the whole thing is no match.
					weight = CalculatePartialWeight(MatchLevel.NoMatch);
				}
			}

			return weight;
		}

		/// <summary>
		/// Compares the page of a live lhs item with rhs.GetPage; non-live items count as having no
		/// page. Both blank, or both filled and ordinally equal, give ExactMatch. One blank and one
		/// filled is first set to FuzzyMatch and then lowered to NoMatch. Two different filled
		/// pages leave the level null, which is returned as NoMatch. Callers therefore only see
		/// ExactMatch or NoMatch here, and mismatched identifiers also give NoMatch.
		/// </summary>
		internal static MatchLevel GetPageMatchLevel(IStructureItem lhs, IStructureData rhs, IDataIntegrationContext integrationContext)
		{
			MatchLevel? propEnumMatchLevel = null;

			if (MatchedByIdentifier(lhs, rhs))
			{
				var lhsIsLive = lhs as IStructureLive;

				var lhsPage = lhsIsLive?.Page;
				var rhsPage = rhs.GetPage;

				var lhsPage_filled = !string.IsNullOrWhiteSpace(lhsPage);
				var rhsPage_filled = !string.IsNullOrWhiteSpace(rhsPage);

				if (lhsPage_filled != rhsPage_filled)
				{
					propEnumMatchLevel = MatchLevel.FuzzyMatch;
				}
				else if (!lhsPage_filled)
				{
					propEnumMatchLevel = MatchLevel.ExactMatch;
				}
				else if (StringComparer.Ordinal.Equals(lhsPage, rhsPage))
				{
					propEnumMatchLevel = MatchLevel.ExactMatch;
				}

				if (propEnumMatchLevel == MatchLevel.FuzzyMatch)
				{
					propEnumMatchLevel = MatchLevel.NoMatch;
				}
			}

			return propEnumMatchLevel ?? MatchLevel.NoMatch;
		}

		/// <summary>
		/// Returns null when there is no enum evidence, which callers treat as not blocking the
		/// pair, and otherwise the match level of the first deciding value. Three cases are tried
		/// in order: an identifier with an Object part counts as ExactMatch, a Header identifier
		/// with a keyword defers to the child carrying that keyword, and anything else inspects the
		/// values with ID 1 and then 2.
		/// </summary>
		internal static MatchLevel? GetEnumValueMatchLevel(IStructureItem lhs, IStructureData rhs, IDataIntegrationContext integrationContext)
		{
			MatchLevel? propEnumMatchLevel = null;

			if (MatchedByIdentifier(lhs, rhs))
			{
				if (IDT.HasPart(lhs.ID, PartKey.Object))
				{
					// Already matched ident. So object ident must be defined separately. ignore it.
					propEnumMatchLevel = MatchLevel.ExactMatch;
				}
				else if (IDT.HasPart(lhs.ID, PartKey.Header) && MatchingIdentifierComparer.TryGetKeyword(lhs.ID, out int headerKeywordID))
				{
					// The lhs child whose Keyword part equals the header's keyword is found first,
					// then the rhs child with a matching identifier. If either is absent the level
					// stays null; otherwise the recursive call decides.
					var lkchild = lhs.Children.FirstOrDefault(l => IDT.CompareIdentPart(l.ID, PartKey.Keyword, headerKeywordID));

					if (lkchild != null)
					{
						var rkchild = rhs.GetChildren.FirstOrDefault(r => MatchingIdentifierComparer.AreEqual(lkchild.ID, r.GetID));

						if (rkchild != null) propEnumMatchLevel = GetEnumValueMatchLevel(lkchild, rkchild, integrationContext);
					}
				}
				else
				{
					// The loop stops at the first of values 1 and 2 that is an enum or a
					// keyword-input integer; for example, if value 1 is neither and value 2 is an
					// enum, value 2 decides. If neither qualifies, the result stays null.
					for (byte id = 1; id <= 2; id++)
					{
						if (propEnumMatchLevel.HasValue) break;

						var lkvalue = lhs.Values.FirstOrDefault(v => v.ID == id);

						if (lkvalue is IValueEnum lkenum)
						{
							var rkvalue = rhs.GetValues.FirstOrDefault(v => v.ID == id);

							propEnumMatchLevel = ProbabilisticValueLinkage.GetMatchLevel(lkenum, rkvalue, integrationContext);
						}
						else if (lkvalue is IValueInteger lkinteger && lkinteger.Input == InputType.Keyword)
						{
							// Why we do this?
							//   - Empty enum in PPO is stored as an integer value
							//   - But it is enumerate in the target list of a valid non empty enum value
							//   - We need to match rule such as C:/Debug/19
							//   - Also matched versions has enumValues/integerValues mixed up

							var rkvalue = rhs.GetValues.FirstOrDefault(v => v.ID == id);

							propEnumMatchLevel = ProbabilisticValueLinkage.GetMatchLevel(lkinteger, rkvalue, integrationContext);
						}
					}
				}
			}

			return propEnumMatchLevel;
		}

		/// <summary>
		/// Turns a pair into a match probability: zero when identifiers differ or the page or enum
		/// level is NoMatch, and otherwise ProbabilityCalc.CalculateMatchProbability of the prior
		/// plus page, own-value and children weights. Unlike CalculatePartialWeightOfIdentified, a
		/// ruled-out pair yields 0 here rather than the NoMatch weight.
		/// </summary>
		private static double CalculateMatchProbabilityOfIdentified(IStructureItem lhs, IStructureData rhs, IDataIntegrationContext integrationContext)
		{
			var p2 = 0D;

			if (MatchedByIdentifier(lhs, rhs))
			{
				IDT.Print(lhs.ID);
				IDT.Print(rhs.GetID);

				var matchLevel = GetPageMatchLevel(lhs, rhs, integrationContext);

				if (matchLevel > MatchLevel.NoMatch)
				{
					var enumValueMatchLevel = GetEnumValueMatchLevel(lhs, rhs, integrationContext);

					if (enumValueMatchLevel == null || enumValueMatchLevel > MatchLevel.NoMatch)
					{
						var weightOfPrior = EstimatePriorWeight(lhs);
						var pageWeight = CalculatePageWeight(matchLevel, integrationContext);
						var ownWeight = CalculatePartialWeight(lhs.Values, rhs.GetValues, integrationContext);
						var childrenWeight = CalculatePartialWeightMisc(lhs.Children, rhs.GetChildren, integrationContext);

						p2 = ProbabilityCalc.CalculateMatchProbability(weightOfPrior + pageWeight + ownWeight + childrenWeight);
					}
				}
			}

			return p2;
		}

		/// <summary>
		/// Items whose identifier has a Header part start from NumberTable.HeavyPriorWeight; all
		/// others start from LightPriorWeight.
		/// </summary>
		private static double EstimatePriorWeight(IStructureItem item)
		{
			return IDT.HasPart(item.ID, PartKey.Header) ? NumberTable.HeavyPriorWeight : NumberTable.LightPriorWeight;
		}

		/// <summary>
		/// Returns 0 for every level, so the page term adds nothing to any sum; the page level
		/// still acts as a gate through GetPageMatchLevel.
		/// </summary>
		private static double CalculatePageWeight(MatchLevel level, IDataIntegrationContext integrationContext)
		{
			return 0;
		}
	}

	public static partial class ProbabilisticStructureLinkage
	{
		/// <summary>
		/// Sums child weights per identifier group. With rhs null or empty the result is 0, and
		/// with lhs null or empty every rhs child adds one fuzzy-match weight. Identifiers present
		/// only in lhs add nothing, because their rhs group is empty and
		/// CalculateOptimalWeightOfIdentified returns 0 for it.
		/// </summary>
		internal static double CalculatePartialWeightMisc(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureData> rhs, IDataIntegrationContext integrationContext)
		{
			var weight = 0D;

			if (rhs != null && rhs.Any())
			{
				if (lhs != null && lhs.Any())
				{
					var lkgs = lhs.ToLookup(l => l.ID, new MatchingIdentifierComparer());
					var rkgs = rhs.ToLookup(r => r.GetID, new MatchingIdentifierComparer());

					// This is the sum of partial weights of optimal test combinations defined as the maximum complete bipartite matching of the directed graph.
					// The graph (hypergraph) is constructed in this way:
					//   1. Split identified from the Lkids and Rkids set. make pairs if and only if IDs are matched.
					//   2. For every Lkid, make directed paths to any unmatched Rkid. (Lkid ident must wholy matched. i.e. those who has the same page)
					//   3. Calculate the partial weights of every directed bipartite graph. use the one with maximum sum of weights.
					// Assumption: no repeated LHS identifier
					// Assumption: no repeated RHS identifier

					foreach (var kg in EnumerateDistinctIdentifiers(lhs, rhs))
					{
						weight += CalculateOptimalWeightOfIdentified(lkgs[kg], rkgs[kg], integrationContext);
					}
				}
				else
				{
					weight += CalculateOneSidedPartialWeight(rhs);
				}
			}

			return weight;
		}

		/// <summary>
		/// Scores one identifier group, returning 0 when AllMatchedByIdentifier fails or rhs is
		/// empty. Every pair that passes the page and enum gates is recorded with its partial
		/// weight, with no probability threshold. Pairs are then accepted greedily and one-to-one
		/// in SortedSet order, and their weights are summed. Each rhs record left unpaired adds one
		/// fuzzy-match weight; unpaired lhs items add nothing.
		/// </summary>
		internal static double CalculateOptimalWeightOfIdentified(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureData> rhs, IDataIntegrationContext integrationContext)
		{
			var weight = 0D;

			if (AllMatchedByIdentifier(lhs, rhs) && rhs != null && rhs.Any())
			{
				if (lhs != null && lhs.Any())
				{
					var ary_l = lhs.ToArray();
					var ary_r = rhs.ToArray();

					var matchPairings = new SortedSet<ProbabilisticMatchPairing>();

					for (int index_r = 0; index_r < ary_r.Length; index_r++)
					{
						for (int index_l = 0; index_l < ary_l.Length; index_l++)
						{
							if (GetPageMatchLevel(ary_l[index_l], ary_r[index_r], integrationContext) <= MatchLevel.NoMatch) continue;

							var enumValueMatchLevel = GetEnumValueMatchLevel(ary_l[index_l], ary_r[index_r], integrationContext);

							if (enumValueMatchLevel != null && enumValueMatchLevel <= MatchLevel.NoMatch) continue;

							var weightOfPrior = EstimatePriorWeight(ary_l[index_l]);
							var partialWeight = CalculatePartialWeightOfIdentified(ary_l[index_l], ary_r[index_r], integrationContext);
							// The probability is stored on the pairing alongside the weight; only
							// PartialWeight is added to the sum below.
							var partialProb = ProbabilityCalc.CalculateMatchProbability(weightOfPrior + partialWeight);

							matchPairings.Add(new ProbabilisticMatchPairing(index_l, index_r) { PartialWeight = partialWeight, MatchProbability = partialProb });
						}
					}

					var usedFlag_l = new BitArray(ary_l.Length);
					var usedFlag_r = new BitArray(ary_r.Length);

					foreach (var pairing in matchPairings)
					{
						if (!usedFlag_l[pairing.LIndex] && !usedFlag_r[pairing.RIndex])
						{
							usedFlag_l[pairing.LIndex] = usedFlag_r[pairing.RIndex] = true;

							weight += pairing.PartialWeight;
						}
					}

					// Example: three rhs records with two of them paired leave a count of 1, which
					// adds one fuzzy-match weight.
					var count = 0;

					for (int j = 0; j < usedFlag_r.Length; ++j)
					{
						if (!usedFlag_r[j]) ++count;
					}

					weight += CalculateOneSidedPartialWeight(count);
				}
				else
				{
					weight += CalculateOneSidedPartialWeight(rhs);
				}
			}

			return weight;
		}
	}

	public static partial class ProbabilisticStructureLinkage
	{
		/// <summary>
		/// Scores values by joining rhs and lhs on value ID. Only IDs 1 and 2 contribute, so two
		/// sides both holding {1,2,5} are scored on 1 and 2 alone, and values present on one side
		/// only add nothing. When lhs is null or empty, every rhs value, whatever its ID, adds one
		/// fuzzy-match weight.
		/// </summary>
		internal static double CalculatePartialWeight(IEnumerable<IValueItem> lhs, IEnumerable<IValueData> rhs, IDataIntegrationContext integrationContext)
		{
			var weight = 0D;

			if (rhs != null && rhs.Any())
			{
				if (lhs != null && lhs.Any())
				{
					foreach ((var valueID, var valueItem, var valueData) in
						from r in rhs
						join l in lhs on r.ID equals l.ID
						select (r.ID, l, r))
					{
						if (valueID == 1 || valueID == 2)
						{
							weight += ProbabilisticValueLinkage.CalculatePartialWeight(valueItem, valueData, integrationContext);
						}
					}
				}
				else
				{
					// Import missing parent
					weight += CalculateOneSidedPartialWeight(rhs);
				}
			}

			return weight;
		}

		/// <summary>
		/// Counts the collection, treating null as zero, which enumerates it once.
		/// </summary>
		private static double CalculateOneSidedPartialWeight<T>(IEnumerable<T> collection)
		{
			return CalculateOneSidedPartialWeight(collection != null ? collection.Count() : 0);
		}

		/// <summary>
		/// Charges each unmatched record the partial weight of FuzzyMatch; for example, 3 unmatched
		/// give three times that weight, and a count of zero or less gives 0.
		/// </summary>
		private static double CalculateOneSidedPartialWeight(int countOfUnmatched)
		{
			var weight = 0D;

			if (countOfUnmatched > 0)
			{
				weight = countOfUnmatched * CalculatePartialWeight(MatchLevel.FuzzyMatch);
			}

			return weight;
		}

		/// <summary>
		/// Converts a match level into a weight through its Bayes factor from NumberTable.
		/// </summary>
		private static double CalculatePartialWeight(MatchLevel level)
		{
			return ProbabilityCalc.CalculatePartialWeight(NumberTable.GetBayesFactor(level));
		}
	}

	public static partial class ProbabilisticStructureLinkage
	{
		/// <summary>
		/// Builds the merged record for one paired lhs/rhs, or returns null when identifiers
		/// differ. The identifier is copied from lhs, and IsRemoved and Page come from a live lhs,
		/// falling back to rhs otherwise. A live lhs with a null Page still takes rhs.GetPage.
		/// Values, notes and children are merged by the overloads below, children recursively.
		/// </summary>
		private static xData BlendImpl(IStructureItem lhs, IStructureData rhs, IDataIntegrationContext integrationContext)
		{
			xData blended = null;

			if (MatchedByIdentifier(lhs, rhs))
			{
				var lhsIsLive = lhs as IStructureLive;

				blended = new xData
				{
					ID = Portable.CommonPort.CopyIdentifier(lhs.ID),
					IsRemoved = lhsIsLive?.IsRemoved ?? rhs.GetIsRemoved,
					Page = lhsIsLive?.Page ?? rhs?.GetPage,
					Values = BlendImpl(lhs.Values, rhs.GetValues, integrationContext).ToList(),
					Notes = BlendImpl(lhsIsLive?.Notes, rhs?.GetNotes, integrationContext).ToList(),
					Children = BlendImplMisc(lhs.Children, rhs.GetChildren, integrationContext).ToList()
				};
			}

			return blended;
		}

		/// <summary>
		/// Merges values by ID, and duplicate IDs on either side make ToDictionary throw. A
		/// non-blank rhs value wins when lhs lacks that ID or its Object is null. When both have
		/// it, IDs below 100 take rhs only under OverrideLiveValue and otherwise keep lhs. ID 111
		/// takes rhs only under OverrideLiveXRef and is otherwise left out, and any other ID is
		/// left out. A blank or absent rhs value keeps lhs. Example, with no override event: lhs {1
		/// set, 5} and rhs {1 "x", 3 "y"} keep 1 from lhs, copy 3 from rhs and keep 5.
		/// </summary>
		private static IEnumerable<xVal> BlendImpl(IEnumerable<IValueItem> lhs, IEnumerable<IValueData> rhs, IDataIntegrationContext integrationContext)
		{
			var blend = new Dictionary<byte, xVal>();
			var lkvalues = lhs.ToDictionary(x => x.ID);
			var rkvalues = rhs.ToDictionary(x => x.ID);
			var distinctIDs = new HashSet<byte>(lkvalues.Keys.Concat(rkvalues.Keys));

			foreach (var id in distinctIDs)
			{
				if (rkvalues.TryGetValue(id, out var rkvalue) && !string.IsNullOrWhiteSpace(rkvalue?.Value))
				{
					if (lkvalues.TryGetValue(id, out var lkvalue) && lkvalue.Object != null)
					{
						if (id < 100)
						{
							if (integrationContext.CurrentIntegrationEvent == EventType.OverrideLiveValue)
							{
								blend.Add(id, CastOrCopy(rkvalue));
							}
							else
							{
								blend.Add(id, Keep(lkvalue));
							}
						}
						else if (id == 111)
						{
							if (integrationContext.CurrentIntegrationEvent == EventType.OverrideLiveXRef)
							{
								blend.Add(id, CastOrCopy(rkvalue));
							}
						}
					}
					else
					{
						blend.Add(id, CastOrCopy(rkvalue));
					}
				}
				else if (lkvalues.TryGetValue(id, out var lkvalue))
				{
					blend.Add(id, Keep(lkvalue));
				}
			}

			return blend.Values;
		}

		/// <summary>
		/// Uses the same grouping as BlendMisc but produces xData. Rhs records are reused when
		/// already xData and copied otherwise, including when lhs is empty.
		/// </summary>
		private static IEnumerable<xData> BlendImplMisc(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureData> rhs, IDataIntegrationContext integrationContext)
		{
			List<xData> blend = null;

			if (rhs != null && rhs.Any())
			{
				if (blend == null) blend = new List<xData>();

				if (lhs != null && lhs.Any())
				{
					var lkgs = lhs.ToLookup(l => l.ID, new MatchingIdentifierComparer());
					var rkgs = rhs.ToLookup(r => r.GetID, new MatchingIdentifierComparer());

					// Assumption: no repeated LHS identifier
					// Assumption: no repeated RHS identifier

					foreach (var kg in EnumerateDistinctIdentifiers(lhs, rhs))
					{
						TraceCurrentIdentifier(kg);

						blend.AddRange(BlendImplMatchedByIdentifier(lkgs[kg], rkgs[kg], integrationContext));
					}
				}
				else
				{
					// Import missing parent
					blend.AddRange(CastOrCopy(rhs));
				}
			}

			return blend ?? Enumerable.Empty<xData>();
		}

		/// <summary>
		/// Works like BlendMatchedByIdentifier, but a group that fails AllMatchedByIdentifier
		/// yields an empty result instead of throwing. A pair whose identifiers both have a null
		/// Instance is accepted with probability 1 without scoring. Unpaired rhs records are cast
		/// or copied to xData, and unpaired lhs items are dropped.
		/// </summary>
		private static IEnumerable<xData> BlendImplMatchedByIdentifier(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureData> rhs, IDataIntegrationContext integrationContext)
		{
			List < xData> blend = null;

			if (AllMatchedByIdentifier(lhs, rhs) && rhs != null && rhs.Any())
			{
				if (blend == null) blend = new List<xData>();

				if (lhs != null && lhs.Any())
				{
					var ary_l = lhs.ToArray(); // Importing takes very long. that's why we need to copy the collection into an array.
					var ary_r = rhs.ToArray(); // Importing takes very long. that's why we need to copy the collection into an array.

					var matchPairings = new SortedSet<ProbabilisticMatchPairing>();

					for (int index_r = 0; index_r < ary_r.Length; index_r++)
					{
						for (int index_l = 0; index_l < ary_l.Length; index_l++)
						{
							if (ary_l[index_l].ID.Instance == null && ary_r[index_r].GetID.Instance == null)
							{
								// Force to match IDT objects
								matchPairings.Add(new ProbabilisticMatchPairing(index_l, index_r) { MatchProbability = 1D });
							}
							else
							{
								var weightOfPrior = EstimatePriorWeight(ary_l[index_l]);
								var matchProb = CalculateMatchProbabilityOfIdentified(ary_l[index_l], ary_r[index_r], integrationContext);

								if (matchProb >= NumberTable.MatchProbabilityThreshold) matchPairings.Add(new ProbabilisticMatchPairing(index_l, index_r) { MatchProbability = matchProb });
							}
						}
					}

					var usedFlag_l = new BitArray(ary_l.Length, false);
					var usedFlag_r = new BitArray(ary_r.Length, false);

					foreach (var pairing in matchPairings)
					{
						if (!usedFlag_l[pairing.LIndex] && !usedFlag_r[pairing.RIndex])
						{
							usedFlag_l[pairing.LIndex] = usedFlag_r[pairing.RIndex] = true;

							blend.Add(BlendImpl(ary_l[pairing.LIndex], ary_r[pairing.RIndex], integrationContext));
						}
					}

					for (int j = 0; j < ary_r.Length; j++)
					{
						if (!usedFlag_r[j]) blend.Add(CastOrCopy(ary_r[j]));
					}
				}
				else
				{
					// Import missing parent
					blend.AddRange(CastOrCopy(rhs));
				}
			}

			return blend ?? Enumerable.Empty<xData>();
		}

		/// <summary>
		/// Concatenates lhs notes and then rhs notes, each copied through DataPort.CopyNotes with
		/// the context's RelevanceContext. Nothing is deduplicated, and the result is empty when
		/// both sides are empty.
		/// </summary>
		private static IEnumerable<xNote> BlendImpl(IEnumerable<IStructureNote> lhs, IEnumerable<IStructureNote> rhs, IDataIntegrationContext integrationContext)
		{
			List<xNote> blend = null;

			if (lhs != null && lhs.Any())
			{
				if (blend == null) blend = new List<xNote>();

				blend.AddRange(Portable.DataPort.CopyNotes(lhs, integrationContext.RelevanceContext));
			}

			if (rhs != null && rhs.Any())
			{
				if (blend == null) blend = new List<xNote>();

				blend.AddRange(Portable.DataPort.CopyNotes(rhs, integrationContext.RelevanceContext));
			}

			return blend ?? Enumerable.Empty<xNote>();
		}

		/// <summary>
		/// Lazily yields each identifier once under MatchingIdentifierComparer, lhs first and then
		/// rhs. When a side is itself an IGrouping, as lookup groups are, only its key is yielded
		/// instead of walking its elements, so such a group contributes exactly one identifier.
		/// </summary>
		private static IEnumerable<Identifier> EnumerateDistinctIdentifiers(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureData> rhs)
		{
			var distinct = new HashSet<Identifier>(new MatchingIdentifierComparer());

			// Both IStructureData and LookupGrouping implemented IGrouping interface
			if (lhs != null)
			{
				if (lhs is IGrouping<Identifier, IStructureItem> lg)
				{
					if (distinct.Add(lg.Key)) yield return lg.Key;
				}
				else
				{
					foreach (var l in lhs)
					{
						if (distinct.Add(l.ID)) yield return l.ID;
					}
				}
			}

			// Both IStructureData and LookupGrouping implemented IGrouping interface
			if (rhs != null)
			{
				if (rhs is IGrouping<Identifier, IStructureData> rg)
				{
					if (distinct.Add(rg.Key)) yield return rg.Key;
				}
				else
				{
					foreach (var r in rhs)
					{
						if (distinct.Add(r.GetID)) yield return r.GetID;
					}
				}
			}
		}

		/// <summary>
		/// True when MoreThan(1) reports false for the combined distinct identifiers of both sides,
		/// meaning the group represents a single identifier.
		/// </summary>
		private static bool AllMatchedByIdentifier(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureData> rhs)
		{
			return !EnumerateDistinctIdentifiers(lhs, rhs).MoreThan(1);
		}

		/// <summary>
		/// A null on either side counts as not matched.
		/// </summary>
		private static bool MatchedByIdentifier(IStructureItem lhs, IStructureData rhs)
		{
			return lhs != null && rhs != null && MatchingIdentifierComparer.AreEqual(lhs.ID, rhs.GetID);
		}

		/// <summary>
		/// Returns the same instance when it is already an xVal and a copy otherwise, so blended
		/// output may share value objects with rhs.
		/// </summary>
		private static xVal CastOrCopy(IValueData v)
		{
			return (v as xVal) ?? Portable.DataPort.CopyVal(v);
		}

		private static xData CastOrCopy(IStructureData s)
		{
			return (s as xData) ?? Portable.DataPort.CopyData(s);
		}

		/// <summary>
		/// The lhs value is exported through DataPort.ExportValue rather than reused.
		/// </summary>
		private static xVal Keep(IValueItem v)
		{
			return Portable.DataPort.ExportValue(v);
		}

		private static IEnumerable<xData> CastOrCopy(IEnumerable<IStructureData> s)
		{
			return s?.Select(item => CastOrCopy(item)) ?? Enumerable.Empty<xData>();
		}
	}

	public static partial class ProbabilisticStructureLinkage
	{
		/// <summary>
		/// Marked Conditional("DEBUG"): call sites, including evaluation of their arguments, are
		/// omitted from builds without DEBUG.
		/// </summary>
		[Conditional("DEBUG")] private static void TraceInfo(string message) { _ts.TraceEvent(TraceEventType.Information, 0, message); }
		[Conditional("DEBUG")] private static void TraceVerbose(string message) { _ts.TraceEvent(TraceEventType.Verbose, 0, message); }
		/// <summary>
		/// Start and stop events append the local time to the message.
		/// </summary>
		[Conditional("DEBUG")] private static void TraceStart(string message) { _ts.TraceEvent(TraceEventType.Start, 0, $"{message} ({DateTime.Now})"); }
		[Conditional("DEBUG")] private static void TraceStop(string message) { _ts.TraceEvent(TraceEventType.Stop, 0, $"{message} ({DateTime.Now})"); }

		/// <summary>
		/// Both overloads have empty bodies, so calls to them do nothing in any build.
		/// </summary>
		[Conditional("DEBUG")] private static void TraceCurrentIdentifier(IStructureItem lhs, IStructureData rhs) { }
		[Conditional("DEBUG")] private static void TraceCurrentIdentifier(Identifier identifier) { }
	}
}

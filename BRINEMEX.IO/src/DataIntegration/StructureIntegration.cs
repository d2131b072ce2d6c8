/*
 * Merges two sets of structure items, an existing lhs and an incoming rhs, into one list of
 * IStructureData results. IntegrateData filters both sides and passes them to Integrate. Integrate
 * groups both sides recursively by namespace, property and instance part values, and each group
 * with items on both sides reaches IntegrateAtomic. IntegrateAtomic picks a replace, blend,
 * probabilistic or 107-style process and pairs items by a fuzzy key. Incoming items pass through
 * _CopyData, which exports them to xData, applies per-namespace page and child rules, and negates
 * instances through _FinalizeCopy. The blend methods score lhs/rhs pairs with CalculateMatch, take
 * the best pairs greedily and flag consumed rhs items with IsRemoved, changing the exported xData
 * in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using BRINEMEX.Expression;
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Common;
using BRINEMEX.Portable.Data;
using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Tools;
using BRINEMEX.Utilities.Tools.StringMatching;

namespace BRINEMEX.IO.DataIntegration
{
	public static class StructureIntegration
	{
		/// <summary>
		/// Options shared by FuzzyComparer, so its comparisons ignore case, white space and
		/// punctuation.
		/// </summary>
		public static readonly StringMatchingOptions StringMatchingOptions = StringMatchingOptions.IgnoreCase | StringMatchingOptions.IgnoreWhiteSpace | StringMatchingOptions.IgnorePunctuation;
		/// <summary>
		/// One shared comparer groups keys in IntegrateAtomic, scores string values in
		/// CalculateMatch and compares the property-15479 strings in CalculateMatch107.
		/// </summary>
		public static readonly IEqualityComparer<string> FuzzyComparer = new LevenshteinDistanceEqualityComparer(StringMatchingOptions);

		/// <summary>
		/// Score record for one candidate pairing of an lhs item (Item1) with an rhs item (Item2);
		/// the blend methods sort these by ItemMatch, then ValueMatch.
		/// </summary>
		public class SmartMatchResult<ItemType>
			where ItemType : class
		{
			public SmartMatchResult(ItemType item1, ItemType item2, int itemMatch, int valueMatch)
			{
				this.Item1		= item1;
				this.Item2		= item2;
				this.ItemMatch	= itemMatch;
				this.ValueMatch	= valueMatch;
				// A result starts as a success; the CalculateMatch methods clear Success when the
				// pair is incompatible.
				this.Success	= true;
			}

			public bool Success { get; set; }
			public ItemType Item1 { get; private set; }
			public ItemType Item2 { get; private set; }
			/// <summary>
			/// ItemMatch counts value pairs with equal ID and type; ValueMatch counts those whose
			/// values also compare equal.
			/// </summary>
			public int ItemMatch { get; set; }
			public int ValueMatch { get; set; }
		}

		// public Methods
		public static IEnumerable<IStructureData> IntegrateData(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureItem> rhs, IDataIntegrationContext integrationContext)
		{
			// Can only combine with structures
			var _lhs		= (lhs ?? Enumerable.Empty<IStructureItem>()).Where(x => BRINEMEX.Infrastructure.IDT.HasPart(x.ID, PartKey.Namespace)).ToList();
			// Decides whether an rhs item takes part. In selection-only mode the item and its
			// descendants are searched breadth first for the first property-9925 item with a value
			// whose ID is 50, and that value read as a boolean decides; a missing or unconvertible
			// value counts as false. Otherwise any item holding data is selected.
			Func<IStructureItem, bool> isSelected = x =>
			{
				if (integrationContext.SelectionOnly)
				{
					return Conversion.ConvertToBooleanNull(FindValue(GetDescendantsAndSelfBreadthFirst(x), y => IDT.CompareIdentPart(y.ID, PartKey.Property, 9925), y => y.ID == 50)).GetValueOrDefault();
				}

				return DataUtility.HasAnyData(x);
			};
			// Can only combine with structures and selected items
			var _rhs		= (rhs ?? Enumerable.Empty<IStructureItem>()).Where(x => IDT.HasPart(x.ID, PartKey.Namespace) && isSelected(x)).ToList();

			// The part order Namespace, Property, Instance sets the grouping depth in Integrate;
			// ToList runs the lazy pipeline before returning.
			return Integrate(_lhs, _rhs, integrationContext, PartKey.Namespace, PartKey.Property, PartKey.Instance).ToList();
		}

		#region "Intergration"
		/// <summary>
		/// Recursive grouping step: each call groups both sides by the integer value of parts[0]
		/// and recurses on the remaining parts for each lhs group. Once no parts remain,
		/// IntegrateAtomic takes over. An rhs-only input is copied in, while an lhs-only input
		/// yields nothing, so lhs items with no counterpart are not returned.
		/// </summary>
		private static IEnumerable<IStructureData> Integrate(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureItem> rhs, IDataIntegrationContext integrationContext, params PartKey[] parts)
		{
			var results = new List<IStructureData>();

			if ((lhs ?? Enumerable.Empty<IStructureItem>()).Any())
			{
				if ((rhs ?? Enumerable.Empty<IStructureItem>()).Any())
				{
					// Structure Match
					if (parts.Length > 0)
					{
						// Partial structure matching
						var lhsGroups = lhs.ToLookup(x => Conversion.ConvertToInteger(IDT.GetVal(x.ID, parts[0])));
						// Items whose part value doesn't convert share the null key, which
						// ToLookup allows.
						var rhsGroups = rhs.ToLookup(x => Conversion.ConvertToInteger(IDT.GetVal(x.ID, parts[0])));

						foreach (var item in lhsGroups)
						{
							// A lookup returns an empty sequence for a missing key, so an lhs
							// group with no rhs counterpart recurses with an empty rhs and yields
							// nothing. Example: lhs namespaces {1, 5} and rhs {1, 7}: group 1
							// recurses on Property, group 5 yields nothing, and group 7 is copied
							// by the next loop.
							results.AddRange(Integrate(item, rhsGroups[item.Key], integrationContext, parts.Skip(1).ToArray()));
						}

						// rhs groups with no lhs key are new data and are copied as is; isLhs must
						// be false, since _CopyData returns nothing for lhs input.
						foreach (var item in rhsGroups.Where(x => !lhsGroups.Contains(x.Key)))
						{
							results.AddRange(_CopyData(item, integrationContext, false));
						}
					}
					else 
					{
					  // Full structure matching
						results.AddRange(IntegrateAtomic(lhs, rhs, integrationContext));
					}
				}
			}
			else if ((rhs ?? Enumerable.Empty<IStructureItem>()).Any())
			{
				// There is nothing to merge with, so the whole rhs is copied.
				results.AddRange(_CopyData(rhs, integrationContext, false));
			}

			return results;
		}

		// Atomic
		private static IEnumerable<IStructureData> IntegrateAtomic(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureItem> rhs, IDataIntegrationContext integrationContext)
		{
			// The lhs and rhs passed here share every grouping part value; the code below chooses
			// how they are merged.
			var results = new List<IStructureData>();

			if ((lhs ?? Enumerable.Empty<IStructureItem>()).Any())
			{
				if ((rhs ?? Enumerable.Empty<IStructureItem>()).Any())
				{
					// Select Match Integration Process
					Func<IEnumerable<IStructureItem>, IEnumerable<IStructureItem>, IDataIntegrationContext, IEnumerable<IStructureData>> process = IntegrateReplace;
					// The defaults replace the lhs outright and pair items by GetPrimaryKey.
					Func<IStructureItem, string> getkey = GetPrimaryKey;
					// The first lhs item's namespace stands for the whole group, since Integrate
					// grouped by namespace before reaching this method.
					int? namespaceID = Conversion.ConvertToInteger(IDT.GetVal(lhs.First().ID, PartKey.Namespace));

					// Once any earlier successful integration event differs from the current one,
					// data is blended instead of replaced. For namespace 1 from tax year 2024 on,
					// the probabilistic blender is used, and the constant empty key puts every
					// item into a single group.
					if (integrationContext.PreviouslySuccessfulIntegrationEvents.Any(x => x != integrationContext.CurrentIntegrationEvent))
					{
						process = IntegrateBlend;

						if (namespaceID == 1
							&& integrationContext.TaxYear >= 2024)
						{
							process = ProbabilisticIntegrateBlend;
							getkey = x => string.Empty;
						}
					}
					else if (namespaceID.HasValue)
					{
						// Without such an earlier event, namespaces 107, 11, 16 and 137 use the
						// 107 merge. Only 107 pairs by GetKey107; the others share one empty key,
						// so all their items meet in one call. Other namespaces keep the replace
						// default.
						switch (namespaceID.Value)
						{
							case 107:
								process = Integrate107;
								getkey = GetKey107;
								break;
							case 11:
							case 16:
							case 137:
								process = Integrate107;
								getkey = x => string.Empty;
								break;
							default: 
								break;
						}
					}

					// rhs indexes start after the lhs ones, so each side's original order can be
					// restored after grouping.
					int offset = (lhs ?? Enumerable.Empty<IStructureItem>()).Count();

					// Keys are grouped with FuzzyComparer, so keys that differ only in case, white
					// space or punctuation fall into the same group.
					foreach (var item in lhs.Select((x, index) => new { Key = getkey(x), Index = index, Item = x, IsLeft = true })
						.Concat(rhs.Select((x, index) => new { Key = getkey(x), Index = index + offset, Item = x, IsLeft = false }))
						.ToLookup(x => x.Key, FuzzyComparer))
					{
						var lr = item.ToLookup(x => x.IsLeft);

						// Two lookup groups means both sides hold this key, so the chosen process
						// merges them in original order. A key found only in rhs is copied, and a
						// key found only in lhs produces nothing.
						if (lr.Count > 1)
						{
							results.AddRange(process(lr[true].OrderBy(x => x.Index).Select(x => x.Item), lr[false].OrderBy(x => x.Index).Select(x => x.Item), integrationContext));
						}
						else if (lr[false].Any())
						{
							results.AddRange(_CopyData(lr[false].Select(x => x.Item), integrationContext, false));
						}
					}
				}
			}
			else if ((rhs ?? Enumerable.Empty<IStructureItem>()).Any())
			{
				results.AddRange(_CopyData(rhs, integrationContext, false));
			}

			return results;
		}

		/// <summary>
		/// rhs goes through _CopyData, so it arrives with page rules applied and instances negated
		/// before the xData lists are blended.
		/// </summary>
		private static IEnumerable<IStructureData> IntegrateBlend(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureItem> rhs, IDataIntegrationContext integrationContext)
		{
			List<xData> xLhs = DataPort.ExportStructures(lhs);
			List<xData> xRhs = _CopyData(rhs, integrationContext, false).OfType<xData>().ToList();

			return IntegrateBlend(xLhs, xRhs, integrationContext);
		}

		/// <summary>
		/// Greedy best-first merge of two xData lists. Every non-template lhs item is scored
		/// against every rhs item, and pairs are taken in descending ItemMatch, then ValueMatch
		/// order, using each lhs and rhs item at most once. Matched lhs items absorb rhs children
		/// and values and are returned, and unmatched rhs items are appended. Unmatched lhs items
		/// are left out of the result.
		/// </summary>
		private static IEnumerable<xData> IntegrateBlend(List<xData> xLhs, List<xData> xRhs, IDataIntegrationContext integrationContext)
		{
			List<xData> results = new List<xData>();

			if (xLhs.Any())
			{
				if (xRhs.Any())
				{
					List<SmartMatchResult<xData>> matches = new List<SmartMatchResult<xData>>();
					// A null item, a null ID or instance 0 marks a template, which is never
					// paired.
					Predicate<xData> _IsTemplate = x => x == null || (x.ID == null) || (x.ID.Instance.HasValue && x.ID.Instance.Value == 0);
					List<xData> lhs = xLhs.Where(x => !_IsTemplate(x)).ToList(); // Ignore templates in lhs
					// Negating every rhs instance marks it as not yet assigned, which the instance
					// < 0 test below relies on. Example: instance 3 or -3 becomes -3, while
					// instance 0 stays 0 and never passes that test.
					xRhs.ForEach(
						x =>
						{
							if (x.ID.Instance.HasValue)
							{
								x.ID.Instance = (short)(Math.Abs(x.ID.Instance.Value) * -1);
							}
						}
					);

					for (int i = 0; i < lhs.Count; i++)
					{
						for (int j = 0; j < xRhs.Count; j++)
						{
							// Scores n lhs by m rhs pairs, and each CalculateMatch recurses into
							// children the same way.
							matches.Add(CalculateMatch(lhs[i], xRhs[j]));
						}
					}

					// ToList snapshots the successful matches before sorting; IsRemoved and
					// results record what has been consumed.
					foreach (var best in matches.Where(x => x.Success).ToList().OrderByDescending(x => x.ItemMatch).ThenByDescending(x => x.ValueMatch))
					{
						// An rhs item is consumed once IsRemoved is set, and an lhs item once it
						// sits in results, so later, lower-scoring pairs with either are skipped.
						if (!best.Item2.IsRemoved && !results.Any(x => ReferenceEquals(x, best.Item1)))
						{
							// A negative rhs instance goes through the instance branch. An rhs
							// instance of 0 matches nothing there and the pair is dropped, which
							// leaves the rhs item for the leftover list. An rhs item with no
							// instance merges values only, not children.
							if (best.Item2.ID.Instance.HasValue)
							{
								if (best.Item2.ID.Instance < 0)
								{
									// Brick Instance
									best.Item2.ID.Instance = best.Item1.ID.Instance;
									// The rhs item takes the lhs instance. The recursive blend
									// returns matched lhs children plus leftover rhs children, and
									// the filter keeps only those not already among the lhs
									// children, so only the leftovers are appended and unmatched
									// lhs children stay.
									best.Item1.Children.AddRange(IntegrateBlend(best.Item1.Children, best.Item2.Children, integrationContext).Where(x => !best.Item1.Children.Any(y => ReferenceEquals(y, x))).ToList());
									// Values are merged by ID under the event rules of the
									// value-level IntegrateBlend.
									best.Item1.Values = IntegrateBlend(best.Item1.Values, best.Item2.Values, integrationContext).ToList();
									results.Add(best.Item1);
									best.Item2.IsRemoved = true;
								}
							}
							else
							{
								// Brick
								best.Item1.Values = IntegrateBlend(best.Item1.Values, best.Item2.Values, integrationContext).ToList();
								results.Add(best.Item1);
								best.Item2.IsRemoved = true;
							}
						}
					}

					// rhs items that were never consumed are returned as new data.
					results.AddRange(xRhs.Where(x => !x.IsRemoved));
				}
			}
			else if (xRhs.Any())
			{
				results.AddRange(xRhs);
			}

			return results;
		}

		#region "Low Level"
		/// <summary>
		/// Merges value lists keyed by the byte value ID; lhs keys must be unique, because
		/// ToDictionary throws on a duplicate. An rhs value is added when its key is new or the lhs
		/// value is null. Otherwise keys below 100 are replaced only during
		/// Update_Period_Post_Federal. At 100 and above only key 111 is replaced, and only during
		/// Update_Period_Commit_Only. Example: lhs {1:A, 111:X} and rhs {1:B, 5:C, 111:Y} during
		/// Update_Period_Commit_Only give 1:A, 5:C and 111:Y.
		/// </summary>
		private static IEnumerable<xVal> IntegrateBlend(List<xVal> xLhs, List<xVal> xRhs, IDataIntegrationContext integrationContext)
		{
			Dictionary<byte, xVal> map = xLhs.ToDictionary(x => x.ID);

			EventType currentSource = integrationContext.CurrentIntegrationEvent;

			foreach (var item2 in xRhs)
			{
				byte key = item2.ID;
				xVal item1;

				if (!map.TryGetValue(key, out item1))
				{
					map.Add(key, item2);
				}
				else if (item1.Value == null)
				{
					map[key] = item2;
				}
				else if (key < 100)
				{
					if (currentSource == EventType.Update_Period_Post_Federal)
					{
						map[key] = item2;
					}
				}
				else
				{
					if (key == 111
						&& currentSource == EventType.Update_Period_Commit_Only)
					{
						map[key] = item2;
					}
				}
			}

			// The dictionary's Values are returned, and callers copy them with ToList.
			return map.Values;
		}

		/// <summary>
		/// Scores an xData pair. The pair fails when IDT.CompareParts rejects the IDs, either side
		/// is removed, or the Page strings differ. When both have children, the score is the sum
		/// over every successful child pair; when neither has children, it is the sum over value
		/// pairs. When only one side has children, the pair succeeds with a score of zero.
		/// </summary>
		private static SmartMatchResult<xData> CalculateMatch(xData item1, xData item2)
		{
			SmartMatchResult<xData> results = new SmartMatchResult<xData>(item1, item2, 0, 0);
			List<SmartMatchResult<xData>> matches = new List<SmartMatchResult<xData>>();

			if (!IDT.CompareParts(item1.GetID, item2.GetID))
			{
				results.Success = false;
			}
			else if (item1.IsRemoved || item2.IsRemoved)
			{
				results.Success = false;
			}
			else if (string.Equals(item1.Page, item2.Page) == false)
			{
				results.Success = false;
			}
			else if (item1.Children.Any())
			{
				if (item2.Children.Any())
				{
					for (int i = 0; i < item1.Children.Count; i++)
					{
						for (int j = 0; j < item2.Children.Count; j++)
						{
							matches.Add(CalculateMatch(item1.Children[i], item2.Children[j]));
						}
					}

					// Scores add up across the whole subtree, so structures with more agreeing
					// values rank higher in the greedy sort.
					results.ItemMatch = matches.Where(x => x.Success).Sum(x => x.ItemMatch);
					results.ValueMatch = matches.Where(x => x.Success).Sum(x => x.ValueMatch);
				}
			}
			else if (!item2.Children.Any())
			{
				List<SmartMatchResult<xVal>> valMatches = new List<SmartMatchResult<xVal>>();
				for (int i = 0; i < item1.Values.Count; i++)
				{
					for (int j = 0; j < item2.Values.Count; j++)
					{
						valMatches.Add(CalculateMatch(item1.Values[i], item2.Values[j]));
					}
				}

				results.ItemMatch = valMatches.Where(x => x.Success).Sum(x => x.ItemMatch);
				results.ValueMatch = valMatches.Where(x => x.Success).Sum(x => x.ValueMatch);
			}

			return results;
		}

		/// <summary>
		/// Value pairs with a differing ID or type fail. A matching pair gets ItemMatch 1, and
		/// ValueMatch 1 when integer values are equal or strings are equal under FuzzyComparer;
		/// other types get ItemMatch only. Example: two string values with ID 2 holding "abc" and
		/// "ABC" score 1 and 1, since the comparer ignores case.
		/// </summary>
		private static SmartMatchResult<xVal> CalculateMatch(xVal item1, xVal item2)
		{
			SmartMatchResult<xVal> results = new SmartMatchResult<xVal>(item1, item2, 0, 0);
			if (item1.ID != item2.ID || item1.Type != item2.Type)
			{
				results.Success = false;
			}
			else
			{
				results.ItemMatch = 1;
				switch (item2.Type)
				{
					case ValType.Integer:
						results.ValueMatch = item1.Value == item2.Value ? 1 : 0;
						break;
					case ValType.String:
						results.ValueMatch = FuzzyComparer.Equals(item1.Value, item2.Value) ? 1 : 0;
						break;
					default:
						break;
				}
			}

			return results;
		}


		#endregion "Low Level"

		/// <summary>
		/// Replace merge: each lhs item is either locked or returned flagged as removed, and each
		/// rhs item is copied in as new data.
		/// </summary>
		private static IEnumerable<IStructureData> IntegrateReplace(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureItem> rhs, IDataIntegrationContext integrationContext)
		{
			List<IStructureData> results = new List<IStructureData>();

			results.AddRange(_CopyDataForRemoval(lhs));
			results.AddRange(_CopyData(rhs, integrationContext, false));

			return results;
		}

		/// <summary>
		/// Copies rhs and passes lhs with the copies to ProbabilisticStructureLinkage.BlendMisc; a
		/// null rhs gives an empty result.
		/// </summary>
		private static IEnumerable<IStructureData> ProbabilisticIntegrateBlend(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureItem> rhs, IDataIntegrationContext integrationContext)
		{
			List<IStructureData> results = null;

			if (rhs != null)
			{
				IEnumerable<IStructureData> collect = _CopyData(rhs, integrationContext, false);

				results = ProbabilisticStructureLinkage.BlendMisc(lhs, collect, integrationContext).ToList();
			}

			return results ?? Enumerable.Empty<IStructureData>();
		}

		/// <summary>
		/// Prepares both sides the same way as the structure-level IntegrateBlend, then runs the
		/// 107-style blend.
		/// </summary>
		private static IEnumerable<IStructureData> Integrate107(IEnumerable<IStructureItem> lhs, IEnumerable<IStructureItem> rhs, IDataIntegrationContext integrationContext)
		{
			List<xData> xLhs = DataPort.ExportStructures(lhs);
			List<xData> xRhs = _CopyData(rhs, integrationContext, false).OfType<xData>().ToList();

			return IntegrateBlend107(xLhs, xRhs, integrationContext);
		}

		/// <summary>
		/// Greedy merge like the xData IntegrateBlend, with three differences. Pairs are scored by
		/// CalculateMatch107. An rhs item without an instance also merges children when the lhs
		/// item has any. Leftovers from both sides, lhs templates included, are returned unless
		/// flagged removed, so unmatched lhs items are kept.
		/// </summary>
		private static IEnumerable<xData> IntegrateBlend107(List<xData> xLhs, List<xData> xRhs, IDataIntegrationContext integrationContext)
		{
			List<xData> results = new List<xData>();

			if (xLhs.Any())
			{
				if (xRhs.Any())
				{
					// During Update_Period_Post_Federal, the first rhs item with property 13406
					// gets an extra Alpha part before scoring, so its ID carries that part into
					// CalculateMatch.
					if (integrationContext.CurrentIntegrationEvent == EventType.Update_Period_Post_Federal)
					{
						xData item = xRhs.FirstOrDefault(x => IDT.CompareIdentPart(x.ID, PartKey.Property, 13406));
						if (item != null)
						{
							item.ID.Parts.Add(
								new xIdentifierPart()
								{
									Key = PartKey.Alpha,
									Type = PartType.Whole,
									Val = "K13406-UCA"
								}
							);
						}
					}

					List<SmartMatchResult<xData>> matches = new List<SmartMatchResult<xData>>();
					Predicate<xData> _IsTemplate = x => x == null || (x.ID == null) || (x.ID.Instance.HasValue && x.ID.Instance.Value == 0);
					List<xData> lhs = xLhs.Where(x => !_IsTemplate(x)).ToList(); 	// Ignore templates in lhs
					xRhs.ForEach(
						x =>
						{
							if (x.ID.Instance.HasValue)
							{
								x.ID.Instance = (short)(Math.Abs(x.ID.Instance.Value) * -1);
							}
						}
					);

					for (int i = 0; i < lhs.Count; i++)
					{
						for (int j = 0; j < xRhs.Count; j++)
						{
							matches.Add(CalculateMatch107(lhs[i], xRhs[j]));
						}
					}

					// Reference identity through RuntimeHelpers.GetHashCode keeps distinct xData
					// objects apart, whatever their own Equals does. The same set later stops the
					// leftover loop from re-adding items already returned.
					HashSet<xData> processed = new HashSet<xData>(new LambdaEqualityComparer<xData>(
						(x, y) => ReferenceEquals(x, y),
						(x) => RuntimeHelpers.GetHashCode(x)
					));
					foreach (var best in matches.Where(x => x.Success).ToList().OrderByDescending(x => x.ItemMatch).ThenByDescending(x => x.ValueMatch))
					{
						if (!best.Item2.IsRemoved && !processed.Contains(best.Item1))
						{
							if (best.Item2.ID.Instance.HasValue)
							{
								if (best.Item2.ID.Instance < 0)
								{
									// Brick Instance
									best.Item2.ID.Instance = best.Item1.ID.Instance;
									best.Item1.Children.AddRange(IntegrateBlend107(best.Item1.Children, best.Item2.Children, integrationContext).Where(x => !best.Item1.Children.Any(y => ReferenceEquals(y, x))).ToList());
									best.Item1.Values = IntegrateBlend(best.Item1.Values, best.Item2.Values, integrationContext).ToList();
									results.Add(best.Item1);
									processed.Add(best.Item1);
									best.Item2.IsRemoved = true;
								}
							}
							else if (best.Item1.Children.Any())
							{
								// The blended list replaces the lhs children; in this method it
								// already holds unmatched lhs children as well as leftover rhs
								// children.
								best.Item1.Children = IntegrateBlend107(best.Item1.Children, best.Item2.Children, integrationContext).OfType<xData>().ToList();
								// Brick
								best.Item1.Values = IntegrateBlend(best.Item1.Values, best.Item2.Values, integrationContext).ToList();
								results.Add(best.Item1);
								processed.Add(best.Item1);
								best.Item2.IsRemoved = true;
							}
							else
							{
								// Brick
								best.Item1.Values = IntegrateBlend(best.Item1.Values, best.Item2.Values, integrationContext).ToList();
								results.Add(best.Item1);
								processed.Add(best.Item1);
								best.Item2.IsRemoved = true;
							}
						}
					}

					// processed.Add returns false for items already returned, so each item enters
					// results once; matched rhs items are excluded by IsRemoved.
					foreach (var item in xLhs.Concat(xRhs))
					{
						// Rather than add xRhs directly, add missing from both
						if (!item.IsRemoved && processed.Add(item))
						{
							results.Add(item);
						}
					}
				}
			}
			else if (xRhs.Any())
			{
				results.AddRange(xRhs);
			}

			return results;
		}

		/// <summary>
		/// Adds one rule to CalculateMatch: when both items are in namespace 54, the first string
		/// value of the first property-15479 item found breadth first in each must be equal under
		/// FuzzyComparer, or the pair fails.
		/// </summary>
		private static SmartMatchResult<xData> CalculateMatch107(xData item1, xData item2)
		{
			SmartMatchResult<xData> results = CalculateMatch(item1, item2);

			if (results.Success)
			{
				if (Conversion.ConvertToInteger(IDT.GetVal(item1.ID, PartKey.Namespace)) == 54
					&& Conversion.ConvertToInteger(IDT.GetVal(item2.ID, PartKey.Namespace)) == 54)
				{
					var id1 = Conversion.ConvertToString(FindValue(GetDescendantsAndSelfBreadthFirst((IStructureData)item1), x => IDT.CompareIdentPart(x.GetID, PartKey.Property, 15479), x => x.Type == ValType.String));
					var id2 = Conversion.ConvertToString(FindValue(GetDescendantsAndSelfBreadthFirst((IStructureData)item2), x => IDT.CompareIdentPart(x.GetID, PartKey.Property, 15479), x => x.Type == ValType.String));
					results.Success = FuzzyComparer.Equals(id1, id2);
				}
			}

			return results;
		}
		#endregion "Intergration"

		/// <summary>
		/// Returns the ObjectString of the first value whose Identity validation converts to 1. It
		/// checks the item's own values first, then each child recursively in order, and the first
		/// non-null key wins. Returns null when no such value exists.
		/// </summary>
		public static string GetPrimaryKey(IStructureItem item)
		{
			string results = null;

			if (item != null)
			{
				foreach (var value in item.Values ?? Enumerable.Empty<IValueItem>())
				{
					if (results == null)
					{
						if (value.Validation != null)
						{
							foreach (var val in value.Validation ?? Enumerable.Empty<IValidationProperty>())
							{
								if (results == null)
								{
									if (val.Type == ValueValidationType.Identity)
									{
										if (Conversion.ConvertToInteger(val.Value) == 1)
										{
											results = value.ObjectString;
										}
									}
								}
							}
						}
					}
				}

				if (results == null)
				{
					foreach (var child in item.Children ?? Enumerable.Empty<IStructureItem>())
					{
						if (results == null)
						{
							results = GetPrimaryKey(child);
						}
					}
				}
			}

			return results;
		}

		/// <summary>
		/// Runs the same search as GetPrimaryKey, but only over the item's own values and its
		/// direct children's values, not deeper.
		/// </summary>
		private static string GetKey107(IStructureItem item)
		{
			string results = null;

			if (item != null)
			{
				foreach (var value in item.Values ?? Enumerable.Empty<IValueItem>())
				{
					if (results == null)
					{
						if (value.Validation != null)
						{
							foreach (var val in value.Validation ?? Enumerable.Empty<IValidationProperty>())
							{
								if (results == null)
								{
									if (val.Type == ValueValidationType.Identity)
									{
										if (Conversion.ConvertToInteger(val.Value) == 1)
										{
											results = value.ObjectString;
										}
									}
								}
							}
						}
					}
				}

				if (results == null)
				{
					foreach (var child in item.Children ?? Enumerable.Empty<IStructureItem>())
					{
						if (results == null)
						{
							foreach (var value in child.Values ?? Enumerable.Empty<IValueItem>())
							{
								if (results == null)
								{
									if (value.Validation != null)
									{
										foreach (var val in value.Validation ?? Enumerable.Empty<IValidationProperty>())
										{
											if (results == null)
											{
												if (val.Type == ValueValidationType.Identity)
												{
													if (Conversion.ConvertToInteger(val.Value) == 1)
													{
														results = value.ObjectString;
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			return results;
		}

		/// <summary>
		/// Turns incoming items into exported xData ready to merge. It throws on null items or
		/// context and returns nothing when isLhs is true, which is the default. Otherwise it
		/// applies namespace rules: page choice and cost-basis pruning for namespace 1, form-based
		/// pages and child pruning for 92, and moving flagged namespace-54 children into an
		/// instance-2 copy for 107.
		/// </summary>
		private static IEnumerable<IStructureData> _CopyData(IEnumerable<IStructureItem> items, IDataIntegrationContext integrationContext, bool isLhs = true)
		{
			if (items == null || integrationContext == null)
			{
				throw new ArgumentNullException();
			}

			if (isLhs)
			{
				return Enumerable.Empty<IStructureData>();
			}

			List<xData> _items = DataPort.ExportStructures(items ?? Enumerable.Empty<IStructureItem>());

			if (_items.Any())
			{
				// Pages for namespaces 1 and 92 depend on whether state jurisdiction data is
				// relevant.
				bool isStateCopy = integrationContext.RelevanceContext.Jurisdictions.Contains(TaxJurisdiction.State);
				// Holds the instance-2 copy built for namespace 107; one variable holds it, and it
				// is appended after the loop.
				xData template = null;

				foreach (xData item in _items)
				{
					// Reads value ID 60 of the first direct child with property 9925, before
					// _FinalizeCopy flags property-9925 items as removed.
					ushort? _stateID = Conversion.ConvertToUShort(FindValue((IEnumerable<IStructureData>)item.Children, x => IDT.CompareIdentPart(x.GetID, PartKey.Property, 9925), x => x.ID == 60));

					switch (Conversion.ConvertToInteger(IDT.GetVal(item.ID, PartKey.Namespace)))
					{
						case 1:
						{
							ushort? isCombined = Conversion.ConvertToUShort(FindValue(item.GetChildren, x => IDT.CompareIdentPart(x.GetID, PartKey.Property, 12469), null));
							// isCombined comes from value ID 1 of the first child with property
							// 12469, through FindValue's default value matcher.
							bool isCommit
								= isCombined == 1
								|| integrationContext.CurrentIntegrationEvent == EventType.Update_Period_Commit_Only;

							// Extra rule for zero total cost basis to remove investor credit CPP
							xData basisCost = item.Children.FirstOrDefault(x => !x.IsRemoved && IDT.CompareIdentPart(x.ID, PartKey.Property, 13908));
							// Each side uses the first non-removed child with its property, and
							// that child's first Number value with an ID up to 2.
							xData basisCost2 = item.Children.FirstOrDefault(x => !x.IsRemoved && IDT.CompareIdentPart(x.ID, PartKey.Property, 13096));
							xVal basisCostValue = basisCost?.Values.FirstOrDefault(x => x.Type == ValType.Number && x.ID <= 2);
							xVal basisCostValue2 = basisCost2?.Values.FirstOrDefault(x => x.Type == ValType.Number && x.ID <= 2);
							decimal? basisCostValueValue = basisCostValue == null ? null : Conversion.ConvertToDecimal(basisCostValue.Value);
							decimal? basisCostValueValue2 = basisCostValue2 == null ? null : Conversion.ConvertToDecimal(basisCostValue2.Value);
							bool isAnyBasisCost = basisCostValueValue.HasValue && basisCostValueValue.Value > 0;

							// Pruning runs only when both amounts exist; with one at 0 and the
							// other positive, the zero side is removed. When both are 0, a commit
							// removes the 13908 child and treats basis as absent, and otherwise
							// the 13096 child is removed and basis counts as present. Negative
							// amounts match no branch, so nothing is removed.
							if (basisCostValueValue.HasValue && basisCostValueValue2.HasValue)
							{
								if (basisCostValueValue.Value == 0 && basisCostValueValue2.Value > 0)
								{
									basisCost.IsRemoved = true;
									item.Children.Remove(basisCost);
								}
								else if (basisCostValueValue.Value > 0 && basisCostValueValue2.Value == 0)
								{
									basisCost2.IsRemoved = true;
									item.Children.Remove(basisCost2);
								}
								else if (basisCostValueValue.Value == 0 && basisCostValueValue2.Value == 0)
								{
									if (isCommit)
									{
										basisCost.IsRemoved = true;
										item.Children.Remove(basisCost);
										isAnyBasisCost = false;
									}
									else
									{
										basisCost2.IsRemoved = true;
										item.Children.Remove(basisCost2);
										isAnyBasisCost = true;
									}
								}
							}

							// With basis present, a commit gives G1CPP. Without basis, a commit
							// gives G1 for a state copy and G1FQ otherwise. A non-commit gives G1F
							// either way. Example: 13908 at 0 and 13096 at 250 in a non-state
							// commit: the 13908 child is removed, isAnyBasisCost stays false, and
							// the page is G1FQ.
							if (isStateCopy)
							{
								if (isCommit)
								{
									item.Page = isAnyBasisCost? "G1CPP" : "G1";
								}
								else
								{
									item.Page = "G1F";
								}
							}
							else
							{
								if (isCommit)
								{
									item.Page = isAnyBasisCost ? "G1CPP" : "G1FQ";
								}
								else
								{
									item.Page = "G1F";
								}
							}
						}
						break;
						case 92:
						{
							// The form number is the namespace's Instance part value; a missing
							// one becomes 0 and falls to the default case.
							ushort _form = Conversion.ConvertToUShort(IDT.GetVal(item.ID, PartKey.Instance)) ?? 0;

							switch (_form)
							{
								case 3:
									item.Page = $"G92SHE3";
									break;
								case 7:
									// Form 7 keeps its page and prunes children instead; flagged
									// children leave the list after the loop, not during it.
									foreach (var child in item.Children)
									{
										switch (Conversion.ConvertToInteger(IDT.GetVal(child.GetID, PartKey.Property)))
										{
											case 13202:
											case 13203:
											// A nonzero number keeps the child, and the inner
											// break leaves only this switch. Otherwise the child
											// is removed unless its first integer value converts
											// to a nonzero number.
											case 13209:
												{
													xVal number = child.Values.FirstOrDefault(x => x.Type == ValType.Number);
													decimal? value = number == null ? null : Conversion.ConvertToDecimal(number.Value);
													if (value.HasValue && value.Value != 0)
													{
														break;
													}

													xVal adjust = child.Values.FirstOrDefault(x => x.Type == ValType.Integer);
													ushort? isAdjust = adjust == null ? null : Conversion.ConvertToUShort(adjust.Value);
													child.IsRemoved = !isAdjust.HasValue || isAdjust.Value == 0;
												}
												break;
											case 13183:
											case 13204:
											case 15647:
												{
													// The child is removed when its first Number value
													// that is not an AltJ ID is missing, unconvertible
													// or zero.
													decimal? value = Conversion.ConvertToDecimal(child.Values.FirstOrDefault(x => x.Type == ValType.Number && !DataUtility.IsAltJ(x.ID))?.Value);
													if (value == null || value.GetValueOrDefault() == 0)
													{
														child.IsRemoved = true;
													}
												}
												break;
											default:
												break;
										}
									}

									item.Children.RemoveAll(x => x.IsRemoved);

									break;
								case 8:
									item.Page = isStateCopy ? "G92E8Q" : "G92E8";
									break;
								case 9:
									item.Page = isStateCopy ? "G92E9Q" : "G92E9";
									break;
								case 10:
									item.Page = isStateCopy ? "G92E10Q14" : "G92E1014";
									break;
								case 18:
									item.Page = "G92E18";
									break;
								case 30:
									// From 2017 on, the state ID goes into the first integer value
									// of the property-14482 child under the first namespace-171
									// child, and a missing state ID writes 2.
									if (integrationContext.TaxYear >= 2017)
									{
										item.Page = "G92E30INV";
										xData incomeTypeSub = item.GetChildren.OfType<xData>().FirstOrDefault(x => IDT.CompareIdentPart(x.ID, PartKey.Namespace, 171));
										xData cumulative = incomeTypeSub?.Children.FirstOrDefault(x => IDT.CompareOnly(incomeTypeSub?.ID, x.ID));

										if (IDT.CompareIdentPart(cumulative?.ID, PartKey.Property, 14482))
										{
											cumulative.Values.FirstOrDefault(v => v.Type == ValType.Integer).Value = Conversion.ConvertToString(_stateID.GetValueOrDefault(2));
										}
									}
									else /* pre 2017 */
									{
										// Before 2017, a missing state ID counts as 2. Any state
										// other than 1 uses page G92E30CG and sets the Instance of
										// namespace-171, property-14482 children to the state ID
										// where it differs.
										if (_stateID == null)
										{
											_stateID = 2;
										}

										if (_stateID != 1)
										{
											item.Page = "G92E30CG";

											foreach (xData child in item.GetChildren.OfType<xData>().Where(x => IDT.CompareIdentPart(x.GetID, PartKey.Namespace, 171) && IDT.CompareIdentPart(x.GetID, PartKey.Property, 14482) && !IDT.CompareIdentPart(x.GetID, PartKey.Instance, _stateID.Value)))
											{
												child.ID = CommonPort.CopyIdentifier(IDT.FromCombine(IDT.FromSkipEnum(child.GetID, child.GetID.Instance), PartType.Numeric, PartKey.Instance, (int)_stateID.Value));
											}
										}
										else
										{
											item.Page = "G92E30INV";
										}
									}
									break;
								case 31:
								{
									item.Page = "G92E31";

									if (isStateCopy)
									{
										// For a state copy with no state ID or state 111, the
										// item's instance part becomes 17, and its property-12008
										// child is renumbered to property 13264.
										if (_stateID == null || _stateID == 111)
										{
											item.Page = "G92E31Q";
											item.ID.Parts.FirstOrDefault(x => x.Key == PartKey.Instance).Val = 17;
											xData child = item.Children.FirstOrDefault(x => IDT.CompareIdentPart(x.ID, PartKey.Property, 12008));
											if (child != null)
											{
												child.ID.Parts.FirstOrDefault(x => x.Key == PartKey.Property).Val = 13264;
											}
										}
									}
								}
									break;
								default:
									break;
							}
						}
						break;
						case 107:
						{
							// For namespace 107 instance 1, namespace-54 children flagged 1 (value
							// ID 60 of their property-9925 child, default 2) move into a deep copy
							// with instance 2. The original flags those children removed, and the
							// copy flags every other child removed. Example: with child A flagged
							// 1 and child B flagged 2, A stays only in the copy and B only in the
							// original.
							xIdentifierPart namespaceInstance = item.ID.Parts.FirstOrDefault(x => x.Key == PartKey.Instance);
							if (namespaceInstance != null)
							{
								ushort? id = Conversion.ConvertToUShort(namespaceInstance.Val);
								if (id == 1)
								{
									// Removing MAIL_POA(value.Id=54) for the decedents
									IEnumerable<xData> toAdd
										= item.Children.Where(x => IDT.CompareIdentPart(x.ID, PartKey.Namespace, 54));
									if (toAdd.Any(x => Conversion.ConvertToInteger(FindValue((IEnumerable<IStructureData>)x.Children, y => IDT.CompareIdentPart(y.GetID, PartKey.Property, 9925), y => y.ID == 60)).GetValueOrDefault(2) == 1))
									{
										template = DataPort.CopyData((IStructureData)item);

										template.ID.Parts.First(x => x.Key == PartKey.Instance).Val = 2;

										foreach (xData child in toAdd)
										{
											if (Conversion.ConvertToInteger(FindValue((IEnumerable<IStructureData>)child.Children, x => IDT.CompareIdentPart(x.GetID, PartKey.Property, 9925), x => x.ID == 60)).GetValueOrDefault(2) == 1)
											{
												// Remove from Decedent
												child.IsRemoved = true;
											}
										}

										foreach (xData child in template.Children)
										{
											if (IDT.CompareIdentPart(child.ID, PartKey.Namespace, 54))
											{
												if (Conversion.ConvertToInteger(FindValue((IEnumerable<IStructureData>)child.Children, x => IDT.CompareIdentPart(x.GetID, PartKey.Property, 9925), x => x.ID == 60)).GetValueOrDefault(2) != 1)
												{
													// Remove from MAL
													child.IsRemoved = true;
												}
											}
											else
											{
												// Remove from MAL
												child.IsRemoved = true;
											}
										}
									}
								}
							}
						}
						break;
					}

					// Finalizes the item and all its descendants depth first, after the namespace
					// rules have run.
					_FinalizeCopy(GetDescendantsAndSelf(item));
				}

				// The copy is finalized the same way and added after the loop, so the foreach over
				// _items never sees it.
				if (template != null)
				{
					_FinalizeCopy(GetDescendantsAndSelf(template));
					_items.Add(template);
				}
			}

			return _items;
		}

		/// <summary>
		/// For the replace merge, a live structure with a link is locked, together with the links
		/// of its direct live children, and is not returned. Every other item is exported and
		/// returned flagged removed. Throws on a null sequence.
		/// </summary>
		private static IEnumerable<IStructureData> _CopyDataForRemoval(IEnumerable<IStructureItem> items)
		{
			if (items == null)
			{
				throw new ArgumentNullException();
			}

			List<xData> _items = new List<xData>();
			foreach (var item in items)
			{
				IStructureLive structure = item as IStructureLive;

				if (structure != null && structure.Link != null)
				{
					structure.Link.SetProperty(ExpressionProperty.Lock, true, false);
					item.Children.OfType<IStructureLive>().ToList().ForEach(
						c => c.Link?.SetProperty(ExpressionProperty.Lock, true, false)
					);
				}
				else
				{
					var data = DataPort.ExportStructure(item);
					data.IsRemoved = true;
					_items.Add(data);
				}
			}

			return _items;
		}

		/// <summary>
		/// Property-9925 items are flagged removed, and instances of 13351 and 13408 items are set
		/// to 1. Every other positive instance is negated, so 3 becomes -3 while 0 and negatives
		/// stay; the blend methods treat negative rhs instances as unassigned.
		/// </summary>
		private static void _FinalizeCopy(IEnumerable<IStructureData> items)
		{
			if (items != null)
			{
				foreach (var item in items.OfType<xData>())
				{
					switch (Conversion.ConvertToInteger(IDT.GetVal(item.ID, PartKey.Property)))
					{
						case 9925:
							item.IsRemoved = true;
							break;
						case 13351:
						case 13408:
							if (item.ID.Instance != null)
							{
								item.ID.Instance = 1;
							}
							break;
						default:
							if (item.ID.Instance != null)
							{
								if (item.ID.Instance > 0)
								{
									item.ID.Instance = (short)(item.ID.Instance.Value * -1);
								}
							}

							break;
					}
				}
			}
		}

		// Common Method (Used more than once)
		private static object FindValue(IEnumerable<IStructureData> items, Func<IStructureData, bool> itemMatcher = null, Func<IValueData, bool> valueMatcher = null)
		{
			// Returns the Value of the first value that passes valueMatcher, inside the first item
			// that passes itemMatcher and yields a non-null value, in enumeration order. The
			// defaults accept any item and value ID 1. A matched value whose Value is null doesn't
			// end the search. Returns null for null items or when nothing matches.
			object results = null;

			if (items != null)
			{
				if (itemMatcher == null)
				{
					itemMatcher = (x) => { return true; };
				}

				if (valueMatcher == null)
				{
					valueMatcher = (x) => { return x.ID == 1; };
				}

				foreach (var item in items)
				{
					if (results == null)
					{
						if (itemMatcher(item))
						{
							foreach (var value in item.GetValues)
							{
								if (results == null)
								{
									if (valueMatcher(value))
									{
										results = value.Value;
									}
								}
							}
						}
					}
				}
			}

			return results;
		}

		private static object FindValue(IEnumerable<IStructureItem> items, Func<IStructureItem, bool> itemMatcher = null, Func<IValueItem, bool> valueMatcher = null)
		{
			// Runs the same search over IStructureItem, returning the value's Object instead of
			// Value.
			object results = null;

			if (items != null)
			{
				if (itemMatcher == null)
				{
					itemMatcher = (x) => { return true; };
				}

				if (valueMatcher == null)
				{
					valueMatcher = (x) => { return x.ID == 1; };
				}

				foreach (var item in items)
				{
					if (results == null)
					{
						if (itemMatcher(item))
						{
							foreach (var value in item.Values)
							{
								if (results == null)
								{
									if (valueMatcher(value))
									{
										results = value.Object;
									}
								}
							}
						}
					}
				}
			}

			return results;
		}

		/// <summary>
		/// Pre-order depth-first walk: the item, then each child's whole subtree in turn; nothing
		/// is yielded for null.
		/// </summary>
		private static IEnumerable<IStructureData> GetDescendantsAndSelf(IStructureData source)
		{
			if (source != null)
			{
				yield return source;

				foreach (var item1 in source.GetChildren)
				{
					foreach (var item2 in GetDescendantsAndSelf(item1))
					{
						yield return item2;
					}
				}
			}
		}
		/// <summary>
		/// Level-order walk with a queue, so FindValue over it returns the match nearest the root.
		/// Example: self first, then its children, then grandchildren.
		/// </summary>
		private static IEnumerable<IStructureData> GetDescendantsAndSelfBreadthFirst(IStructureData source)
		{
			if (source != null)
			{
				Queue<IStructureData> queue = new Queue<IStructureData>();
				queue.Enqueue(source);

				while (queue.Count > 0)
				{
					IStructureData current = queue.Dequeue();
					yield return current;

					foreach (IStructureData child in current.GetChildren)
					{
						queue.Enqueue(child);
					}
				}
			}
		}

		/// <summary>
		/// Same level-order walk over IStructureItem and its Children.
		/// </summary>
		private static IEnumerable<IStructureItem> GetDescendantsAndSelfBreadthFirst(IStructureItem source)
		{
			if (source != null)
			{
				Queue<IStructureItem> queue = new Queue<IStructureItem>();
				queue.Enqueue(source);

				while (queue.Count > 0)
				{
					IStructureItem current = queue.Dequeue();
					yield return current;

					foreach (IStructureItem child in current.Children)
					{
						queue.Enqueue(child);
					}
				}
			}
		}
	}
}

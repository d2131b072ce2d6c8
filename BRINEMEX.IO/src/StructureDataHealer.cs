/*
 * Repairs a tree of xData with an ordered list of labelled rules, each pairing a condition with a
 * transformation that turns one item into zero, one or several. Heal works bottom-up: it heals an
 * item's children first, then passes the item through the rules in the order they were added, each
 * rule's output becoming the next rule's input. When a rule fires, it stamps a DataHealNote with
 * its label on every output. An item that already carries that label is skipped, so no rule is
 * applied twice to the same item. Merge separately combines two lists by grouping them on ID
 * parts, then pairs or concatenates the items in each group.
 */
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Data;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace BRINEMEX.IO
{
    #region StructureDataHealer [Class] ...

    public class StructureDataHealer
    {
        #region Open API ...

        /// <summary>
        /// condition predicate that determine if healing condition is met
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public delegate bool HealCondition(xData source);

        /// <summary>
        /// healing transformation that morph the source to a new xData or a list of new xData
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public delegate List<xData> HealTransformation(xData source);

        /// <summary>
        /// healing updating method that updates the source and return
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public delegate void HealUpdate(xData source);

        public static StructureDataHealer Create() => new StructureDataHealer();

        /// <summary>
        /// Rules are kept in insertion order, which is the order Heal applies them. Labels are not
        /// checked for duplicates. Because the skip check looks only at the label, a second rule
        /// with the same label is skipped for any item that the first rule already stamped.
        /// </summary>
        public StructureDataHealer AddRule(string label, HealCondition predicate, HealTransformation transformation)
        {
            // An empty label is rejected together with null arguments, because the label is the
            // only marker of a rule having been applied.
            if (string.IsNullOrEmpty(label) || predicate == null || transformation == null)
                throw new ArgumentNullException();

            this._Rules.Add(Tuple.Create(label, predicate, transformation));

            return this;
        }

        /// <summary>
        /// The update changes the item in place, and the wrapper returns that same object as a
        /// one-item list, so the note is stamped on the source itself.
        /// </summary>
        public StructureDataHealer AddRule(string label, HealCondition predicate, HealUpdate update)
            => this.AddRule(label, predicate, _TransformationFromUpdate(update));

        /// <summary>
        /// A null part matches any value, so with g, k and e all null the rule's condition is met
        /// by every item.
        /// </summary>
        public StructureDataHealer AddRule(string label, int? g, int? k, int? e, HealTransformation transformation)
            => this.AddRule(label, _BuildPredicate(g, k, e), transformation);

        public StructureDataHealer AddRule(string label, int? g, int? k, int? e, HealUpdate update)
            => this.AddRule(label, _BuildPredicate(g, k, e), update);

        /// <summary>
        /// Each given part must match. For example, g=2, k=null, e=5 requires generation 2 and
        /// entity 5, with any class.
        /// </summary>
        private static HealCondition _BuildPredicate(int? g, int? k, int? e)
            => x =>
            {
                if (g.HasValue && !IDT.CompareIdentPart(x.ID, PartKey.Generation, g.Value)) return false;
                if (k.HasValue && !IDT.CompareIdentPart(x.ID, PartKey.Class, k.Value)) return false;
                if (e.HasValue && !IDT.CompareIdentPart(x.ID, PartKey.Entity, e.Value)) return false;

                return true;
            };

        private static HealTransformation _TransformationFromUpdate(HealUpdate update)
            => x =>
            {
                update(x);
                return new List<xData>() { x };
            };

        /// <summary>
        /// Each entry holds the label, the condition and the transformation (Item1 to Item3), as
        /// read by _ApplyRule.
        /// </summary>
        protected List<Tuple<string, HealCondition, HealTransformation>> _Rules = new List<Tuple<string, HealCondition, HealTransformation>>();

        #region healing

        /// <summary>
        /// The returned list replaces the source in its parent's child list. It may hold several
        /// items, or the source itself if no rule changed it.
        /// </summary>
        public List<xData> Heal(xData source, Action<xNote> trackHeal)
        {
            if (source == null) throw new ArgumentNullException();

            // Children are healed before the parent's rules run, so conditions on the parent see
            // already-healed children. A null child list stays null.
            source.Children = source.Children == null ? null : this.Heal(source.Children, trackHeal);

            var healed = new List<xData>() { source };

            foreach (var rule in _Rules)
            {
                healed = _ApplyRule(rule, healed, trackHeal);
            }

            // If the rules together produce nothing, the source is returned again, so an item
            // never heals to an empty list.
            if (!healed.Any())
            {
                healed.Add(source);
            }

            return healed;
        }

        /// <summary>
        /// Builds a new list in which each input is replaced by the rule's outputs, or kept as it
        /// is when the rule does not apply, is already applied or fails.
        /// </summary>
        private static List<xData> _ApplyRule(Tuple<string, HealCondition, HealTransformation> rule, List<xData> source, Action<xNote> trackHeal)
        {
            if (rule == null || source == null) throw new ArgumentNullException();

            var result = new List<xData>();
            var label = rule.Item1; // only label is required to identity that it has been applied, condition does not matter
            var condition = rule.Item2;
            var transformation = rule.Item3;

            foreach (var x in source)
            {
                // The note check is per item. Outputs of an earlier rule that reuse a stamped
                // object are not transformed again by the same label.
                if (x.Notes == null || !x.Notes.Any(xn => xn.Note == label)) // only apply if it is not already done
                {
                    var conditionMet = false;

                    // A condition that throws counts as not met, so one bad item cannot stop the
                    // healing of the rest.
                    try
                    {
                        conditionMet = condition(x);
                    }
                    catch
                    {
                        conditionMet = false;
                    }

                    if (conditionMet)
                    {
                        ConversionCore.TraceVerboseMessage("DataHeal rule '{0}' is applicable on '{1}'", label, IDT.Print(x.ID));

                        try
                        {
                            // The label note goes on each output, not on the source, and trackHeal
                            // is called once per output note.
                            foreach (var converted in transformation(x))
                            {
                                if (converted.Notes == null)
                                    converted.Notes = new List<xNote>();

                                result.Add(converted);

                                var newXNote = new DataHealNote() { Note = label };

                                converted.Notes.Add(newXNote);

                                if (trackHeal != null) trackHeal(newXNote);
                            }

                            ConversionCore.TraceDataHeal(label, IDT.Print(x.ID));

                            // On success the original is not added; only the transformed items
                            // replace it.
                            continue; // convert successful, move to the next data, do not need to add the original
                        }
                        catch (CancelDataHealException)
                        {
                            result.Add(x);

                            continue; // do not rethrow, just move on to the next piece of data
                        }
                        catch (Exception)
                        {
                            result.Add(x);

                            continue; // do not rethrow, just move on to the next piece of data
                        }
                    }

                    // Reached only when the condition was false or threw.
                    result.Add(x); // condition not met, do not apply transformation
                }
                else
                {
                    ConversionCore.TraceVerboseMessage("DataHeal rule '{0}' has already been applied to '{1}'", label, IDT.Print(x.ID));

                    result.Add(x); // do not apply rule more than once
                }
            }

            return result;
        }

        /// <summary>
        /// Creates a new take data with specified values and have original set for removal
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static xData SetupForRemoval(xData source)
        {
            // The copy is taken before flagging, so it keeps the values that FlagForRemoval nulls
            // on the original.
            var result = DataPort.CopyData(source);

            FlagForRemoval(source);

            return result;
        }

        /// <summary>
        /// Marks the item and its whole subtree as removed and clears every value. A null item is
        /// ignored.
        /// </summary>
        public static void FlagForRemoval(xData source)
        {
            if (source != null)
            {
                source.IsRemoved = true;

                source.Values?.ForEach(v => v.Value = null);

                FlagForRemoval(source.Children);
            }
        }

        private static void FlagForRemoval(List<xData> source)
        {
            source?.ForEach(x => { FlagForRemoval(x); });
        }

        /// <summary>
        /// Returns a new list. With no rules, or an empty input, items pass through unchanged and
        /// their children are not visited.
        /// </summary>
        public List<xData> Heal(IEnumerable<xData> source, Action<xNote> trackHeal)
        {
            if (source == null) throw new ArgumentNullException();

            return source.Any() && this._Rules.Any()
                 ? source.SelectMany(x => Heal(x, trackHeal)).ToList()
                 : source.ToList();
        }

        #endregion

        #region merge

        /// <summary>
        /// Merges recursively on each part in turn. For example, with parts [Generation, Class],
        /// both sides are grouped by generation, each left group is merged with the right group of
        /// the same key on [Class], and right-only generations are appended last. When either side
        /// is null or empty, the other side is returned as it is.
        /// </summary>
        public static IEnumerable<xData> Merge(IEnumerable<xData> lhs, IEnumerable<xData> rhs, params PartKey[] parts)
        {
            var result = new List<xData>();

            if (lhs != null && lhs.Any())
            {
                if (rhs != null && rhs.Any())
                {
                    if (parts.Length > 0)
                    {
                        // The lookup keys are the integer form of the first requested ID part.
                        var lhsgroups = lhs.ToLookup(x => Conversion.ConvertToInteger(IDT.GetVal(x.GetID, parts.First())));
                        var rhsgroups = rhs.ToLookup(x => Conversion.ConvertToInteger(IDT.GetVal(x.GetID, parts.First())));

                        foreach (var group in lhsgroups)
                        {
                            // A key missing from the right-hand lookup yields an empty group, so
                            // that left group comes back unchanged from the recursive call.
                            result.AddRange(Merge(group, rhsgroups[group.Key], parts.Skip(1).ToArray()));
                        }

                        // go through RHS that does not exists in LHS and just readd it
                        foreach (var group in rhsgroups.Where(x => !lhsgroups.Contains(x.Key)))
                        {
                            result.AddRange(group);
                        }
                    }
                    else
                    {
                        // Only the first left item's ID is checked. If it has an instance, both
                        // sides are kept side by side. Otherwise, items are paired by position.
                        if (lhs.First().ID.Instance.HasValue)
                        {
                            result.AddRange(lhs);
                            result.AddRange(rhs);
                        }
                        else
                        {
                            // Zip stops at the shorter side, so trailing items without a partner
                            // are not in the result.
                            result.AddRange(lhs.Zip(rhs, nonRepeatableZipper));
                        }
                    }
                }
                else
                {
                    result.AddRange(lhs);
                }
            }
            else if (rhs != null && rhs.Any())
            {
                result.AddRange(rhs);
            }

            return result;
        }

        /// <summary>
        /// Keeps the left object as the merged item and flags the right one as removed. Children
        /// are merged recursively on generation, class and entity.
        /// </summary>
        private static xData nonRepeatableZipper(xData l, xData r)
        {
            var result = l;

            r.IsRemoved = true;

            result.Children = Merge(l.Children, r.Children, new[] { PartKey.Generation, PartKey.Class, PartKey.Entity }).ToList();

            // When either side has no values, the other side's values are copied into a new list,
            // or null if both are null.
            if (l.Values == null || r.Values == null)
            {
                result.Values = (l.Values ?? r.Values)?.ToList();
                return result;
            }

            // The two left joins together form a full outer join on value ID: matched, left-only
            // and right-only pairs.
            var fromLeft_WithCounterparts = from lvalue in l.Values
                                            join rvalue in r.Values on lvalue.ID equals rvalue.ID into temp
                                            from last in temp.DefaultIfEmpty()
                                            select new { ID = lvalue.ID, L = lvalue, R = last };

            var fromRight_WithCounterparts = from rvalue in r.Values
                                             join lvalue in l.Values on rvalue.ID equals lvalue.ID into temp
                                             from last in temp.DefaultIfEmpty()
                                             select new { ID = rvalue.ID, L = last, R = rvalue };

            // A matched pair appears in both queries with the same ID and the same objects, so
            // Union keeps it only once.
            var union = fromLeft_WithCounterparts.Union(fromRight_WithCounterparts);

            // The right value wins unless it is missing or null. For example, left A=5 with right
            // A=7 gives 7, and left A=5 with right A=null gives 5.
            result.Values = union.Select(x => (x.R?.Value == null && x.L != null) ? x.L : x.R).ToList();

            return result;
        }

        [Conditional("DEBUG")]
        private static void _TraceMergeOperation(string format, IEnumerable<xData> source)
            => source.Select(x => string.Format(format, IDT.Print(x.ID))).ToList().ForEach(x => Debug.WriteLine(x));

        #endregion

        #endregion
    }

    #endregion
}

/*
 * Converts a live session root into a PackedSession by walking its globals, its table-of-contents
 * tree and its structure tree depth-first. Globals, toc entries, structures and values carry the
 * hash code of their source object. Each expression, validation and relevance found along the way
 * is packed only once into the session's hash-keyed tables, and the node keeps just the hash. The
 * same PackedSession is passed down every recursive call, so all branches share one set of tables.
 * Live-only fields are copied only when the item implements the matching live interface, and
 * template toc and structure items are skipped while LiveOnly is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Packed
{
    public class Packer
    {
        /// <summary>
        /// When true, template toc and structure items are skipped together with their whole
        /// subtree, because the skip happens before their children are visited.
        /// </summary>
        public bool LiveOnly { get; set; } = true;

        private int CountObjects = 0;

        public PackedSession Serialize(IRootHelper root)
        {
            PackedSession packed = new PackedSession();

            DateTime now = DateTime.UtcNow;
            // Both parts come from a single UtcNow read, so the seconds and the milliseconds
            // describe the same instant.
            packed.DataVersion = now.ToString("s") + ":" + now.ToString("fff");
            packed.ApplicantID = root.ApplicantID;
            packed.PlanID = root.PlanID;
            packed.Primary = root.Primary;
            packed.Triggered = root.Triggered;

            // Globals are packed first; the toc and structure passes then add to the same
            // Expressions table and reuse any expression a global has already packed.
            SerializeGlobals(root.Globals, packed);
            packed.Toc.AddRange(SerializeToc(root.Toc, packed));
            packed.Structure.AddRange(SerializeStructure(root.Structures, packed));

            return packed;
        }

        public void SerializeGlobals(IEnumerable<Infrastructure.Interfaces.IGlobalItem> globals, PackedSession packed)
        {
            foreach (var global in globals)
            {
                CountObjects++;
                var g = new PackedSession.PackedGlobal();

                g.Hash = global.GetHashCode();
                g.Key = global.Key;
                g.Shared = global.Shared;
                g.Value = global.Val;
                g.Type = global.Type;
                // The lookup uses the expression's hash before packing, and PackExpression sets
                // Hash from the same GetHashCode call, so the dictionary key and the stored
                // reference agree. An expression already in the table is only referenced, not
                // packed again.
                if (global.Expression != null)
                {
                    var expHash = global.Expression.GetHashCode();
                    if (!packed.Expressions.ContainsKey(expHash))
                    {
                        var packedExp = PackExpression(global.Expression);
                        packed.Expressions.Add(packedExp.Hash, packedExp);
                    }
                    g.ExpressionHash = expHash;
                }

                packed.Globals.Add(g);
            }
        }

        public IEnumerable<PackedSession.PackedToc> SerializeToc(IEnumerable<Infrastructure.Interfaces.ITocItem> toc, PackedSession packed)
        {
            var alltoc = new List<PackedSession.PackedToc>();

            foreach (var toc_ in toc)
            {
                if (LiveOnly && toc_.Template)
                    continue;

                CountObjects++;
                var t = new PackedSession.PackedToc();
                t.Hash = toc_.GetHashCode();
                t.ID = PackID(toc_.ID);
                t.Type = toc_.Type;
                t.Template = toc_.Template;
                t.Index = toc_.Index;
                t.MaxOccurs = toc_.MaxOccurs;

                // Children are packed recursively before this node's own expressions, using the
                // same session, so their expressions also go into the shared table.
                if (toc_.Children.Any())
                {
                    t.Children.AddRange(SerializeToc(toc_.Children, packed));
                }

                foreach (var expression in toc_.Expressions)
                {
                    var expHash = expression.GetHashCode();
                    if (!packed.Expressions.ContainsKey(expHash))
                    {
                        var packedExp = PackExpression(expression);
                        packed.Expressions.Add(packedExp.Hash, packedExp);
                    }
                    t.ExpressionReferences.Add(expHash);
                }

                // Template entries carry no live state, so the ITocLive cast is tried only for
                // non-templates.
                if (!toc_.Template)
                {
                    var tocLive = toc_ as ITocLive;
                    if (tocLive != null)
                    {
                        // Link or its Structures may be null; in either case the entry gets no
                        // structure references.
                        if (tocLive.Link?.Structures != null)
                        {
                            foreach (var str in tocLive.Link.Structures)
                            {
                                // Only the hash is kept; for the same object it equals the Hash of
                                // the packed structure, which ties the toc and structure trees
                                // together without nesting one inside the other.
                                t.StructureReferences.Add(str.GetHashCode());
                            }
                        }

                        t.IsEnabled = tocLive.IsEnabled;
                        t.IsRelevant = tocLive.IsRelevant;
                        t.IsVisible = tocLive.IsVisible;
                        t.Label = tocLive.Label;
                        t.Page = tocLive.Page;
                        t.Tooltip = tocLive.Tooltip;
                        t.SortValue = tocLive.SortValue;
                        t.Value = tocLive.Value;
                    }
                }

                alltoc.Add(t);
            }

            return alltoc;
        }

        public IEnumerable<PackedSession.PackedStructure> SerializeStructure(IEnumerable<Infrastructure.Interfaces.IStructureItem> structure, PackedSession packed)
        {
            var allstr = new List<PackedSession.PackedStructure>();

            foreach (var str_ in structure)
            {
                if (LiveOnly && str_.Template)
                    continue;

                CountObjects++;
                var s = new PackedSession.PackedStructure();
                s.Hash = str_.GetHashCode();
                s.ID = PackID(str_.ID);
                s.IsRelevant = str_.IsRelevant;
                s.MaxOccurs = str_.MaxOccurs;
                s.Static = str_.Static;
                s.Template = str_.Template;

                if (str_.Children.Any())
                {
                    s.Children.AddRange(SerializeStructure(str_.Children, packed));
                }

                foreach (var val in str_.Values)
                {
                    CountObjects++;
                    var v = new PackedSession.PackedValue();
                    // Each value is packed inline under its structure; only its validation rules
                    // go to the shared table.
                    v.Hash = val.GetHashCode();
                    v.ID = val.ID;
                    v.Type = val.Type;
                    v.Value = val.Object;
                    v.Default = val.Default;
                    v.Input = val.Input;
                    v.IsEnabled = val.IsEnabled;
                    v.IsVisible = val.IsVisible;
                    v.Required = val.Required;

                    // Rules go through PackValidation, which can also add a relevance to the
                    // session; the Validations check makes sure a rule shared by several values is
                    // packed once.
                    foreach (var rule in val.Validation)
                    {
                        var ruleHash = rule.GetHashCode();
                        if (!packed.Validations.ContainsKey(ruleHash))
                        {
                            var packedRule = PackValidation(rule, packed);
                            packed.Validations.Add(packedRule.Hash, packedRule);
                        }
                        v.ValidationReferences.Add(ruleHash);
                    }

                    // IValueLive values are marked non-static; all other values keep the default
                    // Static = true.
                    if (val is IValueLive)
                    {
                        v.Static = false;
                    }

                    s.Values.Add(v);

                }

                foreach (var expression in str_.Expressions)
                {
                    var expHash = expression.GetHashCode();
                    if (!packed.Expressions.ContainsKey(expHash))
                    {
                        var packedExp = PackExpression(expression);
                        packed.Expressions.Add(packedExp.Hash, packedExp);
                    }
                    s.ExpressionReferences.Add(expHash);
                }

                // Structure-level rules reuse the Validations table, so a rule attached to both a
                // value and its structure is stored once and referenced from both lists.
                foreach (var v in str_.Rules)
                {
                    var ruleHash = v.GetHashCode();
                    if (!packed.Validations.ContainsKey(ruleHash))
                    {
                        var packedRule = PackValidation(v, packed);
                        packed.Validations.Add(packedRule.Hash, packedRule);
                    }
                    s.RulesReferences.Add(ruleHash);
                }

                // Notes, toc links and live flags are read only from non-static items that
                // implement IStructureLive.
                if (!str_.Static)
                {
                    var strLive = str_ as IStructureLive;
                    if (strLive != null)
                    {
                        // Notes are copied in full each time; they have no hash and are not
                        // deduplicated.
                        foreach (var note in strLive.Notes)
                        {
                            CountObjects++;
                            var n = new PackedSession.PackedNote();
                            n.DateCreated = note.DateCreated;
                            n.DateModified = note.DateModified;
                            n.Flag = note.Flag;
                            n.IsRemoved = note.IsRemoved;
                            n.ModifiedBy = note.ModifiedBy;
                            n.Note = note.Note;
                            n.Priority = note.Priority;

                            s.Notes.Add(n);
                        }

                        if (strLive.TocLinks != null)
                        {
                            foreach (var tocHelper in strLive.TocLinks)
                            {
                                // Stores the hash of each link's Item, which matches the Hash that
                                // a PackedToc gets for that toc object.
                                s.TocReferences.Add(tocHelper.Item.GetHashCode());
                            }
                        }

                        s.IsJur = strLive.IsJur;
                        s.Page = strLive.Page;
                        s.EnumState = strLive.EnumState;
                        s.IsRemoved = strLive.IsRemoved;
                        s.IsSubset = strLive.IsSubset;
                        s.IsVisible = strLive.IsVisible;
                    }
                }

                allstr.Add(s);
            }

            return allstr;
        }

        /// <summary>
        /// Prints the identifier without its XPath part and stores the instance separately, so
        /// UnPacker can cache one parsed form for each printed string.
        /// </summary>
        public PackedSession.PackedID PackID(Identifier id)
        {
            CountObjects++;
            return new PackedSession.PackedID
            {
                String = IDT.Print(id, hideXPath: true),
                Instance = id.Instance
            };
        }

        /// <summary>
        /// Part is stored in its string form; Hash is the deduplication key that every caller uses.
        /// </summary>
        public PackedSession.PackedExpression PackExpression(IExpression exp)
        {
            CountObjects++;
            return new PackedSession.PackedExpression
            {
                Hash = exp.GetHashCode(),
                Part = exp.GetPart.GetString(),
                ID = exp.ID,
                Subscribe = exp.Subscribe
            };
        }

        /// <summary>
        /// Takes the session because a validation's relevance is itself deduplicated into
        /// packed.Relevances.
        /// </summary>
        public PackedSession.PackedValidation PackValidation(IValidationProperty prop, PackedSession packed)
        {
            CountObjects++;
            var v = new PackedSession.PackedValidation();
            v.Hash = prop.GetHashCode();
            v.DescriptorID = prop.DescriptorID;
            v.Param = prop.Param;
            v.Type = prop.Type;
            v.Value = prop.Value;

            // A relevance that is null or reports Null is left out, and RelevanceReference stays
            // null.
            if (prop.Relevance != null && !prop.Relevance.Null)
            {
                var rel = prop.Relevance;
                var relHash = rel.GetHashCode();
                if (!packed.Relevances.ContainsKey(relHash))
                {
                    var packedRel = PackRelevance(prop.Relevance);
                    packed.Relevances.Add(packedRel.Hash, packedRel);
                }
                v.RelevanceReference = relHash;
            }

            return v;
        }

        public PackedSession.PackedRelevance PackRelevance(IRelevance rel)
        {
            CountObjects++;
            var r = new PackedSession.PackedRelevance();

            r.Hash = rel.GetHashCode();

            // Include and exclude parts are copied in order as plain type and value pairs.
            foreach (var item in rel.Includes)
            {
                r.Includes.Add(new PackedSession.PackedRelevancePart
                {
                    Type = item.Type,
                    Value = item.Value
                });
            }

            foreach (var item in rel.Excludes)
            {
                r.Excludes.Add(new PackedSession.PackedRelevancePart
                {
                    Type = item.Type,
                    Value = item.Value
                });
            }

            return r;
        }
    }
}

/*
 * Keeps one live editing session for a tax type, year, applicant and plan. The constructor builds
 * globals, structures and a table of contents (toc) from the library store and the input data,
 * then binds and evaluates their expressions. All of it is held in one shared root helper that
 * every public method reads or changes. Later edits come in through MergeData, IntegrateData,
 * AddPage and RemovePage, and Regenerate rebuilds the toc from the current structures. Partial
 * plans skip globals and the toc, and only bind structures and run an optional rule set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Expression;
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.IO.DataIntegration;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Common;
using BRINEMEX.Portable.Data;
using BRINEMEX.Utilities;

namespace BRINEMEX.IO.Domain
{
    /// <summary>
    /// Public reads such as GetData, GetPage and GetToc return collections held by root, so later
    /// edits to the session show up in what callers already hold.
    /// </summary>
    public class LiveSession : ILiveSession
    {
        /// <summary>
        /// Starts false in the constructor and is then set only by MergeData, which copies
        /// root.Triggered into it.
        /// </summary>
        public bool GlobalsChanged { get; set; }

        /// <summary>
        /// Clears the dirty flag on each non-template structure whose link is set and dirty;
        /// structures with no link are skipped.
        /// </summary>
        public void CleanData()
        {
            foreach (IStructureLive structure in root.Structures.Where(q => !q.Template))
            {
                if (structure.Link != null && structure.Link.IsDirty)
                {
                    structure.Link.SetClean();
                }
            }
        }

        /// <summary>
        /// Together with year, selects the library store that getStore fetches again on every
        /// access.
        /// </summary>
        private TaxTypeEnum type;
        private short year;
        /// <summary>
        /// The language the toc strings were last built in; GetToc rebuilds them only when a
        /// different language is asked for.
        /// </summary>
        private LanguageEnum lang;
        /// <summary>
        /// Owns the globals, structures and toc items; every public method works through it.
        /// </summary>
        private IRootHelper root;

        private readonly ApplicantType applicantType;
        /// <summary>
        /// True when the plan number equals one of three Core plan constants; such sessions get no
        /// globals, no toc and disabled values.
        /// </summary>
        private readonly bool partialPlan;

        /// <summary>
        /// Starts true and is set false by CreateRawKeywords, so in CreateKeywords only the first
        /// SchoolBoard definition reached while it is still true is built from raw input.
        /// </summary>
        private bool process = true;

        /// <summary>
        /// This class manages all edit and calc logic.
        /// </summary>
        public LiveSession(TaxTypeEnum type, short year, short app, short plan, IEnumerable<IStructureData> inputData, IEnumerable<IGlobalLive> injected)
        {
            this.GlobalsChanged = false;
            this.type = type;
            this.year = year;
            this.applicantType = Helpers.ConvertApplicantID(app);
            this.lang = ConfigValues.Instance.Language;
            // Worked case: a plan equal to Core.AFR_Plan makes this true, and a plan matching none
            // of the three constants makes it false.
            this.partialPlan = plan == Core.AFR_Plan || plan == Core.FENVALIN_Plan || plan == Core.PriorCF_Plan;

            root = new RootHelper(app, plan, true);


            //process library data, create and add ILiveHelpers to their parents, ensuring that structures are on toc and vice versa
            root.AddGlobals(CreateGlobals(getStore.AllGlobals.Where(q => !q.Shared), injected));
            root.AddStructures(CreateKeywords(getStore.AllStructure, inputData));
            // For partial plans CreateToc returns an empty list, so no toc items are added.
            root.AddItems(CreateToc(getStore.AllToc, root.Structures, null));


            //helps singleton structures
            if (partialPlan)
            {
                // Partial plans bind only structures, passing false where full plans pass true.
                // The ON_Partial rule set runs only if the store has one under that key.
                RootEvaluator.BindStructures(root, root, root.Structures, false);
                if (getStore.RuleSets.ContainsKey("ON_Partial")) RootEvaluator.EvaluateRuleSet(root, root, getStore.RuleSets["ON_Partial"]);
            }
            else
            {
                //set applicant type
                var applicantGlobal = root.GetGlobal("cc");
                // The applicant number is written as text, e.g. app 3 gives "3". The byte cast
                // keeps only the low 8 bits of the short.
                if (applicantGlobal != null)
                    applicantGlobal.Val = ((byte)app).ToString();

                //toc strings
                TocFactory.SetTocStrings(root.Toc, getStore, lang);

                
                //eval relevance
                RootEvaluator.BindStructures(root, root, root.Structures, true);
                // Binding and evaluation run in a fixed order: structures, then globals, then toc
                // items, each bound before it is evaluated.
                RootEvaluator.EvalStructures(root, root.Structures);
                RootEvaluator.BindGlobals(root, root.Globals, true);
                RootEvaluator.EvalGlobals(root, root.Globals);
                RootEvaluator.BindItems(root, root, root.Toc, true);
                RootEvaluator.EvalItems(root, root.Toc);
                
                var extraInfo = root.Structures.FirstOrDefault(q => IDT.CompareIdentPart(q.ID, PartKey.typeItem, (int)StructureKey.SchoolBoard)) as IStructureLive;
                // The first structure whose type part is SchoolBoard gets its SP property set to
                // false.
                if (extraInfo != null) extraInfo.Link.SetProperty(ExpressionProperty.SP, false, false);

                
                //subscriber that allows global variables to rebind and run misc functions such ags "Triggered" required for rule sets
                var triggerExpression = ExpressionFactory.CreateExpression(null, "SET(~.Triggered, true)", true);
                foreach (IGlobalLive global in root.Globals)
                {
                    global.Link.Subscribers.Add(new ExpressionSubscribe(root, triggerExpression, ExpressionProperty.Value));
                }
            }
        }

        /// <summary>
        /// Unlinks the structures, then rebuilds the toc only from structures that are neither
        /// static nor flagged removed, and renames it. Partial plans stop before evaluation, and
        /// their CreateToc returns nothing.
        /// </summary>
        public void Regenerate()
        {
            RootEvaluator.UnlinkStructures(root, root.Structures);
            root.AddItems(CreateToc(getStore.AllToc, root.Structures.Where(q => !q.Static && !(q as IStructureLive).IsRemoved), null));
            TocFactory.SetTocStrings(root.Toc, getStore, lang);

            if (partialPlan) return;
            
            // Globals are re-evaluated without being re-bound, while the new toc items are bound
            // and then evaluated as in the constructor.
            RootEvaluator.EvalGlobals(root, root.Globals);
            RootEvaluator.BindItems(root, root, root.Toc, true);
            RootEvaluator.EvalItems(root, root.Toc);
        }

        public IEnumerable<IGlobalItem> GetGlobals()
        {
            return root.Globals;
        }

        public IGlobalLive GetGlobal(string key)
        {
            return root.GetGlobal(key);
        }

        public IStructureItem GetGroup(StructureKey key)
        {
            // Returns the first structure whose group part matches key, or null when none does.
            return root.Structures.FirstOrDefault(q => IDT.CompareIdentPart(q.ID, PartKey.groupItem, key));
        }

        public IEnumerable<IStructureItem> GetData()
        {
            // Template structures are left out; only structures holding session data are returned.
            return root.Structures.Where(q => !q.Template);
        }

        public IEnumerable<IStructureItem> GetData(IRelevanceContext context)
        {
            // Each structure decides for itself, through FilterSelf, whether it belongs in the
            // given relevance context.
            return root.Structures.Where(q => q.FilterSelf(context));
        }

        public IEnumerable<IStructureItem> ExportData()
        {
            // Like GetData, but also drops structures for which HasValue(true) is false, so empty
            // structures are not exported.
            return root.Structures.Where(q => !q.Template && q.HasValue(true));
        }

        /// <summary>
        /// Purges the structures first, so that PurgePages then removes each repeating page left
        /// with no relevant structure.
        /// </summary>
        public void Purge()
        {
            root.Structures.PurgeStructure(null);
            PurgePages(root.Toc);
        }

        /// <summary>
        /// Reads and resets root.Triggered, so the result reports only global changes caused by
        /// this merge.
        /// </summary>
        public Boolean MergeData(IEnumerable<IStructureData> data)
        {
            StructureFactory.MergeSessionAndUpdate(root, data);

            GlobalsChanged = root.Triggered;
            root.Triggered = false;
            
            return GlobalsChanged;
        }

        public void FlagDirty(IEnumerable<IStructureData> data)
        {
            // Only marks the matching session structures dirty; nothing is merged or re-evaluated
            // here.
            StructureFactory.SetSessionDirty(root, data);
        }

        /// <summary>
        /// Integrates the incoming items with the session's non-template data for the given
        /// context, heals the result, merges it and regenerates the toc. The return value is always
        /// true.
        /// </summary>
        public Boolean IntegrateData(IEnumerable<IStructureItem> data, IDataIntegrationContext integrationContext)
        {
            // Materialised with ToList so that tracing and healing work on the same sequence.
            var LibraryData = StructureIntegration.IntegrateData(this.GetData(), data, integrationContext).ToList();
            ConversionCore.TraceVerboseMessage("integrated");
            ConversionCore.TraceData(LibraryData);

            // Each rule has a label, a predicate that picks the entries it applies to and a heal
            // action. Heal applies the rules only to xData entries and passes an empty final
            // callback.
            var finalData = StructureDataHealer.Create()

                .AddRule("K13406-UCA", (e) => e.Children.Any(t => IDT.CompareIdentPart(t.ID, PartKey.none, "K13406-UCA")), (f) => _HealG107_ForUnusedContrib(f))
                .AddRule("G92pG11", (e) => (e.GetPage == "G11" && !IDT.CompareIdentPart(e.ID, PartKey.groupItem, (int)StructureKey.HealthBudgetAssessment)), (f) => _HealG92_WrongfullyOnPageG11("G92pG11", f))

                .Heal(LibraryData.OfType<xData>(), e => { });


            ConversionCore.TraceVerboseMessage("healed");
            ConversionCore.TraceData(finalData);
            

            // The merge runs before Regenerate so the rebuilt toc sees the healed data. The merge
            // result is not returned, but GlobalsChanged is still updated.
            this.MergeData(finalData);
            this.Regenerate();
            return true;
        }

        /// <summary>
        /// Moves the amount held by the allowance entry with E equal to 0 (the K13406-UCA child, or
        /// any entry whose eval value is 0) into the entries with E equal to 1 and 2, based on
        /// whether the UCA-used flag evaluates to 1.
        /// </summary>
        static void _HealG107_ForUnusedContrib(xData source)
        {
            if (source == null) return;

            var ucaUsedItem = source.Children.FirstOrDefault(e => IDT.CompareIdentPart(e.ID, PartKey.typeItem, (int)StructureKey.UCAUsed_G73));
            // Null when there is no UCA-used child or it has no eval value.
            var ucaUsedValue = ucaUsedItem?.Values.FirstOrDefault(f => f.Type == ValType.eval)?.Value;

            // A null value or one that cannot be converted counts as 0, so only an exact 1 means
            // used.
            var UsedUCA = (ucaUsedValue.ConvertToInteger() ?? 0) == 1;

            // Get Allowances
            var ucaAllowances =
                 (from x in source.Children
                  where IDT.CompareIdentPart(x.ID, PartKey.typeItem, (int)StructureKey.UCAAmou) && x.ID.Instance != 0
                  let eval = x.Values.FirstOrDefault(y => y.Type == ValType.eval)
                  let cval = x.Values.FirstOrDefault(y => y.Type == ValType.integer)
                  where eval != null && cval != null
                  let e = eval.Value.ConvertToUShort()
                  let c = cval.Value.ConvertToDecimal()
                  let isUCA = IDT.CompareIdentPart(x.ID, PartKey.none, "K13406-UCA")
                  select new { Item = x, E = isUCA ? (ushort?)0 : e, C = c ?? 0, CVal = cval }).ToList();

            // The query above keeps UCAAmou children with a nonzero instance that have both eval
            // and integer values. E is forced to 0 for the K13406-UCA child, and C falls back to 0
            // when it cannot be converted. With no E equal to 0 the source is left unchanged.
            var uca = ucaAllowances.FirstOrDefault(a => a.E == 0);
            if (uca == null) return;

            // The entry is flagged removed and detached from the children; its amount stays in
            // uca.C and uca.CVal for the steps below.
            uca.Item.IsRemoved = true;
            source.Children.Remove(uca.Item);

            // E equal to 2 selects the replacement entry and E equal to 1 the unused entry; either
            // may be missing.
            var replacement = ucaAllowances.FirstOrDefault(a => a.E == 2);

            var unused = ucaAllowances.FirstOrDefault(a => a.E == 1);

            if (UsedUCA)
            {
                // The replacement keeps at most the UCA amount and the rest goes to unused. For
                // example, uca.C 500 with replacement.C 300 gives 300 and 200. With replacement.C
                // 800 it gives 500 and 0, and the 0 is stored as null.
                var partReplace = Math.Min(replacement?.C ?? 0, uca.C);
                var partUnused = Math.Max(uca.C - partReplace, 0);
                
                if (replacement != null) replacement.CVal.Value = (partReplace <= 0) ? null : partReplace.ConvertToString();
                if (unused != null) unused.CVal.Value = (partUnused <= 0) ? null : partUnused.ConvertToString();
                return;
            }

            // When UCA was not used, the whole amount moves to the unused entry as the raw text
            // value.
            if (unused != null)
            {
                unused.CVal.Value = uca.CVal.Value;
            }
            else
            {
                // With no unused entry, a copy made for removal is re-added as not removed. Its
                // identifier copy loses its none part, so it no longer matches K13406-UCA.
                var NotRemovedElem = StructureDataHealer.SetupForRemoval(uca.Item);

                NotRemovedElem.IsRemoved = false;
                NotRemovedElem.ID = CommonPort.CopyIdentifier(uca.Item.ID);
                NotRemovedElem.ID.Parts.Remove(NotRemovedElem.ID.Parts.FirstOrDefault(x => x.Key == PartKey.none));
                source.Children.Add(NotRemovedElem);
            }

            // The replacement entry is cleared and flagged removed but stays in the children list.
            if (replacement != null)
            {
                replacement.CVal.Value = null;
                replacement.Item.IsRemoved = true;
            }
        }

        /// <summary>
        /// Re-checks the rule's own conditions and cancels this heal by throwing when they do not
        /// hold. Otherwise it clears the page so the entry is no longer tied to G11.
        /// </summary>
        static void _HealG92_WrongfullyOnPageG11(string label, xData source)
        {
            if (source == null || source.GetPage != "G11" || IDT.CompareIdentPart(source.ID, PartKey.groupItem, (int)StructureKey.HealthBudgetAssessment))
                throw new CancelDataHealException(label);

            source.Page = null;
        }

        /// <summary>
        /// Returns the structures linked to the toc item at the path. When the item has a toc set
        /// and is not a FormSet, they are returned as children of a live copy of the set's first
        /// structure that has children.
        /// </summary>
        public IEnumerable<IStructureItem> GetPage(IdentifierPath page)
        {
            var helper = root.GetTocItem(page) as ITocLive;
            var tocHelper = helper.Link;

            var tocChild = tocHelper.GetTocSet();
            if (tocChild != null)
            {
                if (helper.Type != TocType.FormSet)
                {
                    var wrapper = StructureFactory.CopyToLive(tocChild.Structures.First(q => q.Children.Any()));
                    foreach (var data in tocHelper.Structures)
                    {
                        wrapper.AddChild(data);
                    }
                    return new List<IStructureLive>() { wrapper };
                }
                
            }

            return tocHelper.Structures;
        }

        public string GetPageName(IdentifierPath page)
        {
            var helper = root.GetTocItem(page) as ITocLive;
            // Null when the path does not resolve to a live toc item.
            return (helper != null) ? helper.Page : null;
        }

        /// <summary>
        /// This method finds the next instance of new forms spawned for a given set of identifiers
        /// </summary>
        short GetHighestInst(IStructureHelper data, IEnumerable<Identifier> idents)
        {
            var baseline = (short)1;
            foreach (var id in idents)
            {
                var inst = data.GetNextInstance(id);
                if (inst > baseline) baseline = inst.Value;
            }

            return baseline;
        }

        /// <summary>
        /// Returns the current toc.
        /// </summary>
        public IEnumerable<ITocLive> GetToc(LanguageEnum lang)
        {
            if (this.lang != lang)
            {

                this.lang = lang;
                TocFactory.SetTocStrings(root.Toc, getStore, this.lang);
                var global = root.GetGlobal("lang");
                if (global != null && global.Link != null) global.Link.SetValue(lang.ToString(), root);
            }

            return root.Toc;
        }

        /// <summary>
        /// Returns false when the path is not a live toc item, has no MaxOccurs or has no link.
        /// Data is not deleted: structures get SPrem set to true, and then the toc child is removed
        /// from its grandparent.
        /// </summary>
        public Boolean RemovePage(IdentifierPath page)
        {
            var helper = root.GetTocItem(page) as ITocLive;
            if (helper == null || helper.MaxOccurs == null || helper.Link == null) return false;
            var parent = helper.Link;

            // On single-occurrence pages each non-template structure must match one
            // applicant-relevant identifier from the toc index. If that identifier lists items,
            // only those children are flagged unless they are all the structure holds.
            if (helper.MaxOccurs == 1)
            {
                var initial = IDT.PrintVal(helper.ID, PartKey.none);
                var idents = getStore.TocIndex[initial].Identifiers.Where(q => q.GetRelevance.CheckApplicant(applicantType));

                foreach (IStructureLive data in parent.Structures.Where(q => !q.Template))
                {
                    var match = idents.First(q => IDT.CompareParts(q.GetID, data.ID));
                    if (match.GetItems.Any())
                    {
                        var holder = new List<IStructureItem>();
                        foreach (var id in match.GetItems)
                        {
                            holder.AddRange(data.Children.Where(z => IDT.CompareTemplate(z.ID, id, false)));
                        }
                        //as it is assumed that granted elements always exist, this condition checks if
                        //the variable data is only granted data so that the element can be flagged to 
                        //no longer be set to a given decision
                        if (data.Children.Count(q => !q.Template) == holder.Count)
                        {
                            data.Link.SetProperty(ExpressionProperty.SPrem, true, true);
                        }
                        else
                        {
                            holder.ForEach(item =>
                            {
                                (item as IStructureLive).Link.SetProperty(ExpressionProperty.SPrem, true, true);
                            });
                        }
                    }
                    else
                    {
                        data.Link.SetProperty(ExpressionProperty.SPrem, true, true);
                    }
                }
            }
            else
            {
                // Repeating pages flag every non-template structure on the page.
                foreach (var data in parent.Structures.Where(q => !q.Template))
                {
                    (data as IStructureLive).Link.SetProperty(ExpressionProperty.SPrem, true, true);
                }
            }

            // The toc child is removed by the last identifier of the path, and only if the
            // parent's Parent is a toc helper.
            var grandparent = (parent.Parent as ITocHelper)?.Item;
            grandparent?.RemoveChild(page.GetPath.Last());

            return true;
        }

        /// <summary>
        /// Adds a page to the session
        /// </summary>
        public ITocLive AddPage(IdentifierPath page)
        {
            IStructureHelper data = root;
            ITocHelper parent = root;
            var template = FindItem(ref parent, ref data, page.GetPath);

            var info = getStore.TocIndex[IDT.PrintVal(template.ID, PartKey.none)];
            var pageLink = info.Pages.FirstOrDefault(q => q.Relevance.CheckApplicant(applicantType));
            //Use tocrefs for idents to know which occur... idents in forms are not enough
            var idents = info.Identifiers.Where(q => q.GetRelevance.CheckApplicant(applicantType));
            // Used below so that only a page with a single identifier stamps its own page name
            // onto spawned structures.
            var isSingle = idents.Count() == 1;
            ITocLive newToc;
            switch (template.MaxOccurs)
            {
                case null:
                    return null;
                case 1: //add active items into session
                    // A MaxOccurs of 1 allows only one live copy under the parent.
                    if (parent.FindItem(q => IDT.Compare(q.ID, template.ID)) != null)
                    {
                        return null;
                    }

                    newToc = parent.DuplicateChild(template, template.ID);
                    newToc.Page = pageLink.Page;

                    //get new forms that overlap into the forms of other pages
                    var sharedInst = GetHighestInst(data, idents);
                    foreach (var id in idents)
                    {
                        //check for the first instance of the required ident
                        var match = data.FindKeyword(q => IDT.CompareTemplate(q.ID, id, true)) as IStructureLive;
                        if (match != null)
                        {
                            // Both the new copy and its template are referenced by the page, and
                            // the copy is tagged with the page's identifier.
                            var struc = data.DuplicateKeyword(match, IDT.FromCombineInstance(id, sharedInst));
                            struc.Page = IDT.PrintVal(newToc.ID, PartKey.none);
                            newToc.Link.AddReference(struc);
                            newToc.Link.AddReference(match);
                        }
                        else //check for raw forms data if there are no template forms to spawn
                        {
                            // With no template, the existing non-static keywords are referenced.
                            // Non-template singletons have SPrem cleared, which undoes RemovePage.
                            foreach (IStructureLive raw_match in data.FindKeywords(q => IDT.CompareParts(q.ID, id))
                                                    .Where(q => !q.Static))
                            {
                                if (!raw_match.Template && raw_match.MaxOccurs == null)
                                {
                                    raw_match.Link.SetProperty(ExpressionProperty.SPrem, false, true);
                                }
                                newToc.Link.AddReference(raw_match);
                            }
                        }
                    }
                    break;
                default:
                    // For example, with MaxOccurs 3 and three copies already present, the method
                    // returns null.
                    var updatedOccurs = parent.InstancesOf(template.ID);
                    if (updatedOccurs >= template.MaxOccurs)
                    {
                        return null;
                    }

                    var instance = GetHighestInst(data, idents);
                    newToc = parent.DuplicateChild(template, IDT.FromCombineInstance(template.ID, instance));
                    newToc.Page = pageLink.Page;

                    foreach (var id in idents)
                    {
                        IStructureLive struc = null;
                        var match = data.FindKeyword(q => IDT.CompareTemplate(q.ID, id, true)) as IStructureLive;
                        if (match != null)
                        {
                            // The template is referenced only if it has no group part. A spawned
                            // copy is tagged with the page name only when there is a single
                            // identifier.
                            if (!IDT.HasPart(match.ID, PartKey.groupItem))
                            {
                                newToc.Link.AddReference(match);
                            }
                            struc = data.DuplicateKeyword(match, IDT.FromCombineInstance(id, instance));
                            if (isSingle) struc.Page = IDT.PrintVal(newToc.ID, PartKey.none);
                        }
                        else //check for raw forms data if there are no template forms to spawn, mandatory raw values
                        {
                            // With no template, the keyword with exactly this identifier is
                            // re-enabled by clearing SPrem and is then referenced.
                            struc = data.FindKeyword(q => IDT.Compare(q.ID, id)) as IStructureLive;
                            struc.Link.SetProperty(ExpressionProperty.SPrem, false, true);
                        }
                        newToc.Link.AddReference(struc);
                    }
                    break;
            }

            // The new item is named and bound first. Child toc items are built from the children
            // of its first linked structure, then named, bound and evaluated.
            TocFactory.SetTocStrings(newToc, getStore, lang);
            RootEvaluator.BindItem(root, parent, newToc, true);
            if (template.Children.Any())
            {
                foreach (var child in CreateToc(template.Children, newToc.Link.Structures.First().Children, newToc))
                {
                    newToc.AddChild(child);
                }
                TocFactory.SetTocStrings(newToc.Children, getStore, lang);
                RootEvaluator.BindItems(root, newToc.Link, newToc.Children, true);
                RootEvaluator.EvalItems(root, newToc.Children);
            }

            return newToc;
        }

        private ILibraryStore getStore
        {
            // The store is fetched again on every access, keyed by type and year.
            get { return StoreFactory.GetStore(type, year); }
        }

        /// <summary>
        /// Walks the path through the library toc and the live toc in parallel, starting both
        /// helpers at root. Library items are matched with CompareParts and live items with
        /// Compare. A live FormSet switches the data helper to its first structure that has
        /// children.
        /// </summary>
        private ITocItem FindItem(ref ITocHelper parentHelper, ref IStructureHelper dataHelper, IEnumerable<Identifier> path)
        {
            parentHelper = root;
            dataHelper = root;

            ITocItem target = null,
                parent = null;
            var tocTemplate = getStore.AllToc;
            foreach (var ident in path)
            {
                target = tocTemplate.FirstOrDefault(q => IDT.CompareParts(q.ID, ident));
                // Each path identifier must match a library item at its level.
                tocTemplate = target.Children;

                parent = parentHelper.FindItem(q => IDT.Compare(q.ID, ident)) as ITocLive;
                if (parent != null)
                {
                    parentHelper = (parent as ITocLive).Link;
                    if (parent.Type == TocType.FormSet)
                    {
                        dataHelper = (parentHelper.Structures.First(q => q.Children.Any()) as IStructureLive).Link;
                    }
                }
            }

            return target;
        }

        public void Cleanup()
        {
            root.Cleanup(root);
        }

        /// <summary>
        /// Create the globals required for building a toc and determining what structures are relevant. These globals are
        /// the bare minimum for bootstrapping.
        /// </summary>
        private IEnumerable<IGlobalLive> CreateGlobals(IEnumerable<IGlobalItem> reference, IEnumerable<IGlobalLive> injected)
        {
            var globals = new List<IGlobalLive>();
            if (partialPlan) return globals;
            foreach (var item in reference)
            {
                globals.Add(GlobalFactory.Create(item));
            }
            if (injected != null)
            {
                foreach (var item in injected)
                {
                    globals.Add(item);
                }
            }
            return globals;
        }

        /// <summary>
        /// It is expected that on any library item it has the group Id as a prefix
        /// and that known elements are added here, requiring new library data to remain consistent.
        /// </summary>
        private IEnumerable<IStructureItem> CreateKeywords(IEnumerable<IStructureItem> reference, IEnumerable<IStructureData> data)
        {

            if (!reference.Any() || data == null) return new IStructureItem[] { };
            var keywords = new List<IStructureItem>();
            foreach (var source in reference)
            {
                var matches = data.Where(q => IDT.CompareParts(q.GetID, source.ID));
                // Partial plans keep only definitions that have matching input.
                if (partialPlan && !matches.Any()) continue;
                if (source.MaxOccurs == null)
                {
                    var group = matches.FirstOrDefault(q => q.GetID.Instance == null);
                    IStructureLive target;
                    // While process is true, a SchoolBoard singleton is built from its raw input
                    // children instead of from library child definitions.
                    if (process && IDT.CompareIdentPart(source.ID, PartKey.typeItem, (int)StructureKey.SchoolBoard))
                    {
                        target = StructureFactory.Create(null, source, CreateRawKeywords(group?.GetChildren ?? new IStructureData[] { }), partialPlan);
                    }
                    else
                    {
                        target = StructureFactory.Create(null, source, CreateKeywords(source.Children, group?.GetChildren ?? new IStructureData[] { }), partialPlan);
                    }

                    //singleton, group, assume that all (local values) group inst all values
                    foreach (var item in target.Values)
                    {
                        var local = (IValueLive)item;
                        // An input value with the same ID and type replaces the library default.
                        // Values are enabled only outside partial plans.
                        local.Object = group.FindValue(local.ID, local.Type) ?? local.Object;
                        local.IsEnabled = !partialPlan;
                    }

                    //do not add notes blindly
                    if (group?.GetNotes != null)
                        foreach (var item in group.GetNotes)
                        {
                            target.AddNote(item);
                        }

                    keywords.Add(target);
                }
                else
                {
                    // The template wrapper lets AddPage spawn new instances later; partial plans
                    // leave it out.
                    if (partialPlan == false)
                        keywords.Add(StructureFactory.Wrap(source));

                    //local, add all in order of group structures
                    foreach (var item in matches.Where(q => q.GetID.Instance != null && q.GetID.Instance != 0))
                    {
                        // Children are built recursively from the library children and this
                        // instance's input children, and the keyword keeps the input page.
                        var target = StructureFactory.Create(item.GetID, source, CreateKeywords(source.Children, item.GetChildren), partialPlan);
                        target.Page = item.GetPage;
                        //copy each attached value

                        foreach (var value in target.Values)
                        {
                            var local = (IValueLive)value;
                            local.Object = item.FindValue(local.ID, local.Type) ?? local.Object;
                            local.IsEnabled = !partialPlan;
                        }

                        //copy each attached note
                        if (item.GetNotes != null)
                            foreach (var note in item.GetNotes)
                            {
                                target.AddNote(note);
                            }
                        keywords.Add(target);
                    }

                }
            }

            //plans
            if (partialPlan && keywords.Any())
            {
                var newValues = new List<IValueItem>();
                newValues.Add(StructureFactory.CreateValue((byte)50, InputType.select, true, Enumerable.Empty<IValidationProperty>()));
                newValues.Add(StructureFactory.CreateValue((byte)51, InputType.clean_text, "", Enumerable.Empty<IValidationProperty>()));
                newValues.Add(StructureFactory.CreateValue((byte)60, InputType.overlay, null, Enumerable.Empty<IValidationProperty>()));
                keywords.Add(StructureFactory.CreateCustom(IDT.FromSingle(IdentifierType.Real, PartType.typeItem, PartKey.typeItem, 9925, null), newValues));
            }

            return keywords;
        }

        /// <summary>
        /// Mirrors the input tree exactly, one raw keyword per input node and flagged by whether
        /// the node has values, then copies the input values in. Every call, including recursive
        /// ones, sets process to false.
        /// </summary>
        private IEnumerable<IStructureItem> CreateRawKeywords(IEnumerable<IStructureData> data)
        {

            var keywords = new List<IStructureItem>();
            foreach (var source in data)
            {
                var newKeyword = StructureFactory.CreateRaw(source.GetID, source.GetValues.Any(), CreateRawKeywords(source.GetChildren));

                foreach (var value in newKeyword.Values)
                {
                    var local = (IValueLive)value;
                    local.Object = source.FindValue(local.ID, local.Type) ?? local.Object;
                }

                keywords.Add(newKeyword);
            }

            process = false;
            return keywords;
        }

        /// <summary>
        /// For each library toc item, looks up its index entry and takes the first page relevant to
        /// the applicant, skipping the item if there is none. It then branches on MaxOccurs: null,
        /// 1 or any other value.
        /// </summary>
        private IEnumerable<ITocLive> CreateToc(IEnumerable<ITocItem> reference, IEnumerable<IStructureItem> data, ITocLive parent)
        {
            //relevance is extremely important for toc construction, as details such as tax years etc can directly impact linking libraries
            //with an application

            var toc = new List<ITocLive>();
            if (partialPlan) return toc;


            //libTocItem
            foreach (var item in reference)
            {
                //indexLookup
                var standardKey = IDT.PrintVal(item.ID, PartKey.none);
                var info = getStore.TocIndex[standardKey];

                var pageLink = info.Pages.FirstOrDefault(q => q.Relevance.CheckApplicant(applicantType));
                if (pageLink == null) continue;
                var page = pageLink.Page;

                var identNodes = info.Identifiers.Where(q => q.GetRelevance.CheckApplicant(applicantType));
                // True when exactly one applicant-relevant identifier maps to this toc item.
                var isSingle = identNodes.Count() == 1;
                switch (item.MaxOccurs)
                {
                    case null: //recurse creating new forms toc and aggregating data via parent
                        // A MaxOccurs of null always adds the item and links the matching
                        // non-static structures. Its children recurse over the same data for a
                        // Page, or over the children of the first structure that has children for
                        // a FormSet.
                        var newItem = TocFactory.Create(null, item, page);
                        ITocHelper newHelper = new TocHelper(null, newItem);
                        //process associated structures
                        foreach (var structure in data.Where(q => !q.Static && IDT.ComparePartsMany(q.ID, identNodes)))
                        {
                            newHelper.AddReference((IStructureLive)structure);
                        }

                        //next layer
                        if (item.Children.Any())
                        {
                            IEnumerable<IStructureItem> toptrail = null;
                            switch (item.Type)
                            {
                                case TocType.Page:
                                    toptrail = data;
                                    break;
                                case TocType.FormSet: //find top most structures to append to new toc branch (unfortunately has to dip in and get element inside)
                                    toptrail = newHelper.Structures.First(q => q.Children.Any()).Children;
                                    break;
                                case TocType.List: // should never be used under normal conditions, shouldn't pass maxOccurs null to method
                                    break;
                            }

                            foreach (var a in CreateToc(item.Children, toptrail, newItem))
                            {
                                newItem.AddChild(a);
                            }
                        }

                        // Every toc item added must carry a page; TocFactory.Create received one
                        // from the index.
                        if (newItem.Page == null) throw new Exception("page cannot be null");
                        toc.Add(newItem);
                        break;

                    default:
                        switch (item.MaxOccurs)
                        {
                            case 1: //recurse creating single toc, aggregating data of all instances, via parent
                                // A MaxOccurs of 1 adds the item only if a non-template structure
                                // has data. Otherwise the item is cleaned up and dropped, and its
                                // structures stay unlinked.
                                var singleItem = TocFactory.Create(null, item, page);
                                ITocHelper singleHelper = new TocHelper(null, singleItem);
                                var singlePool = data.Where(q => !q.Static && IDT.ComparePartsMany(q.ID, identNodes));
                                var basket = new List<IStructureLive>();
                                bool useToc = false;
                                foreach (IStructureLive structure in singlePool)
                                {
                                    //skip page scans that should be aggregrated into different section
                                    if (isSingle && structure.Page != null && !IDT.CompareIdentPart(item.ID, PartKey.none, structure.Page)) continue;

                                    basket.Add(structure);
                                    if (!structure.Template && structure.AnyData(identNodes)) useToc = true;
                                }

                                if (useToc)
                                {
                                    foreach (var a in basket)
                                    {
                                        singleHelper.AddReference(a);
                                    }

                                    if (singleItem.Page == null) throw new Exception("page cannot be null");
                                    toc.Add(singleItem);
                                    break;
                                }
                                else
                                {
                                    singleItem.CleanUp();
                                    break;
                                }

                            default:
                                //loop over data, grouping pools by Instance id, and use that to generate named api
                                var pools = new Dictionary<short, List<IStructureItem>>();
                                foreach (var structure in data.Where(q => q.ID.Instance != null && IDT.CompareManyTemplate(q.ID, identNodes, false)))
                                {
                                    if (!pools.ContainsKey(structure.ID.Instance.Value)) pools.Add(structure.ID.Instance.Value, new List<IStructureItem>());
                                    pools[structure.ID.Instance.Value].Add(structure);

                                }

                                foreach (var inst in pools.Keys)
                                {
                                    //if only a single pool of items and single page, skip empty items    skip toc items which dont reference known structures
                                    if (isSingle && item.Type != TocType.FormSet)
                                    {
                                        // The same page filter as in the single case, checked on
                                        // the first structure of each pool.
                                        var test = pools[inst].FirstOrDefault() as IStructureLive;
                                        if (test != null && test.Page != null
                                            && !IDT.CompareIdentPart(item.ID, PartKey.none, test.Page)) continue;
                                    }

                                    var instItem = TocFactory.Create(IDT.FromCombineInstance(item.ID, inst), item, page);
                                    var instHelper = new TocHelper(null, instItem);
                                    foreach (var structure in pools[inst])
                                    {
                                        instHelper.AddReference((IStructureLive)structure);
                                    }
                                    if (item.Children.Any())
                                    {
                                        // Child toc items are built under each instance from the
                                        // children of its pool's first structure.
                                        foreach (var a in CreateToc(item.Children, instHelper.Structures.First().Children, instItem))
                                        {
                                            instItem.AddChild(a);
                                        }
                                    }

                                    if (instItem.Page == null) throw new Exception("page cannot be null");
                                    toc.Add(instItem);
                                }
                                break;
                        }
                        break;
                }
            }
            return toc;
        }

        /// <summary>
        /// Iterates over a ToList copy because RemovePage changes the children. Repeating pages
        /// with no relevant structure are removed, then their children are still visited.
        /// </summary>
        private void PurgePages(IEnumerable<ITocItem> items)
        {
            foreach (ITocLive item in items.Where(q => !q.Template).ToList())
            {
                if (item.Link == null) continue;
                if (item.MaxOccurs != null && !item.Link.Structures.Any(q => q.IsRelevant)) RemovePage(item.Link.GetTocPath());
                if (item.Children.Any()) PurgePages(item.Children);
            }
        }
    }
}

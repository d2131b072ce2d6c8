/*
 * Combines a diagnostics report and its builder in one abstract object. GetBuilder picks a
 * concrete report for a report type, and callers then configure it through the Set methods and
 * feed it diagnostics through the AddDiagnostics overloads. Build runs the organize step, then the
 * status step, and returns the same instance as the finished report. To the structure model the
 * report looks like a fixed node with no children, values, notes or rules. The selector properties
 * that subclasses read stay null until SetApplicantSelector and SetDescriptorSelector are called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces;
using static BRINEMEX.Utilities.Tools.DataDiagnosticsManagerHelpers;
using Enums = BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.DDM.Report
{
    abstract class BaseReport : IDDMReport, IDDMReportBuilder
    {
        public abstract IEnumerable<IDisplayableDiagnostic> Diagnostics { get; }
        public abstract IEnumerable<IStructureItem> Children { get; }

        public abstract IDDMReportBuilder AddDiagnostics(IEnumerable<IDiagnostic> diagnostics);

        public abstract IDDMReportBuilder AddDiagnostics(IEnumerable<IDisplayableDiagnostic> diagnostics);

        public abstract IDDMReportBuilder AddDiagnostics(IDDMReport diagnostics);

        public abstract IDDMReportBuilder AddDiagnostics(IStructureItem item);

        public abstract IDDMReportBuilder AddDiagnostics(BRINEMEX.Infrastructure.Interfaces.Calc.ICalcData calcData);

        /// <summary>
        /// The protected identifier constructor replaces this initializer value, and the language
        /// constructor passes an identifier built the same way.
        /// </summary>
        [DebuggerDisplay("{BRINEMEX.Infrastructure.IDT.Print(_ID)}")]
        readonly Identifier _ID = IDT.FromSingle(Enums.IdentifierType.PART, Enums.PartType.none, Enums.PartKey.none, "Diag");
        #region Static
        public bool Static { get { return true; } }
        /// <summary>
        /// Sets the defaults every report starts with: calculation and filing allowed, relevant,
        /// visible, not removed and no occurrence limit, with the three message flags off. Being
        /// private, it is reached only through the two protected constructors.
        /// </summary>
        private BaseReport()
        {
            CanCalc = true;
            CanFile = true;
            IsRelevant = true;
            IsRemoved = false;
            IsVisible = true;
            MaxOccurs = null;
            Template = false;

            MustIncludeMessageIdentifier = false;
            MustIncludeDefaultSummary = false;
            MustExpandFixLink = false;
        }
        protected BaseReport(Identifier id) : this() { _ID = id; }
        protected BaseReport(Enums.LanguageEnum language) : this(IDT.FromSingle(Enums.IdentifierType.PART, Enums.PartType.none, Enums.PartKey.none, "Diag")) { Language = language; }

        public bool CanCalc { get; protected set; }
        public bool CanFile { get; protected set; }

        public bool FilterSelf(IRelevanceContext context) { return false; }
        public IEnumerable<IStructureItem> FilteredChildren(IRelevanceContext context) { yield break; }

        /// <summary>
        /// Maps each report type to its concrete builder, which shares the given context. Immediate
        /// and Full are the only handled types, and any other value falls through to
        /// NotImplementedException.
        /// </summary>
        internal static IDDMReportBuilder GetBuilder(DDMReportType reportType, IDDMReportContext ddmContext)
        {
            switch (reportType)
            {
                case DDMReportType.Immediate: return new ImmediateReport(ddmContext);
                case DDMReportType.Full: return new FullReport(ddmContext);
            }
            throw new NotImplementedException();
        }

        public Identifier ID { get { return _ID; } }
        public IRelevance Relevance { get { return EmptyRLC.Instance; } }
        public IEnumerable<IValueItem> Values { get { yield break; } }
        public IEnumerable<IExpression> Expressions { get { yield break; } }
        public IEnumerable<IValidationProperty> Rules { get { yield break; } }

        public bool Template { get; set; }
        public bool IsRelevant { get; set; }
        public short? MaxOccurs { get; set; }
        public bool IsVisible { get; set; }
        public bool IsRemoved { get; set; }

        public string Page { get; set; }
        public IStructureHelper Link { get; set; }

        public IEnumerable<ITocHelper> TocLinks { get { yield break; } }
        public IEnumerable<IStructureNote> Notes { get { yield break; } }

        /// <summary>
        /// A report does not support these structure operations, so they throw, while the read-only
        /// members above return fixed empty results.
        /// </summary>
        public bool AddTocLink(ITocHelper tocLink) { throw new NotImplementedException(); }
        public virtual void AddChild(IStructureItem item) { throw new NotImplementedException(); }
        public void RemoveChild(IStructureItem item) { throw new NotImplementedException(); }
        public virtual void AddNote(IStructureNote note) { throw new NotImplementedException(); }
        public void RemoveNote(IStructureNote note) { throw new NotImplementedException(); }
        public IValueLive GetVal(byte field) { throw new NotImplementedException(); }
        public IValueLive GetValBy(Object any) { throw new NotImplementedException(); }
        public bool RemoveTocLink(ITocHelper tocLink) { throw new NotImplementedException(); }
        public virtual void CleanUp() { }
        #endregion

        /// <summary>
        /// The none value is ignored and the previous language stays; returning this lets calls be
        /// chained.
        /// </summary>
        public IDDMReportBuilder SetLanguage(Enums.LanguageEnum lang)
        {
            if (lang != Enums.LanguageEnum.none)
                Language = lang;
            return this;
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected Enums.LanguageEnum Language { get; set; }

        static readonly Func<short, string> _DefaultApplicantSelector = (x => $"#{x}");
        /// <summary>
        /// A non-null selector is wrapped so that a null result falls back to the default. For
        /// example, if the selector returns null for applicant 3, the text becomes "#3". Passing
        /// null restores the default.
        /// </summary>
        public IDDMReportBuilder SetApplicantSelector(Func<short, string> applicantSelector)
        {
            if (applicantSelector != null)
                ApplicantSelector = (x => (applicantSelector(x) ?? _DefaultApplicantSelector(x)));
            else
                ApplicantSelector = _DefaultApplicantSelector;
            return this;
        }
        protected Func<short, string> ApplicantSelector { get; private set; }

        static readonly Func<IDiagnostic, IDiagnosticDescriptor> _DefaultDescriptorSelector = (x => DescriptorNull.Null);
        /// <summary>
        /// The wrapper turns a DescriptorNotFoundException into a DescriptorNotFound descriptor and
        /// a null result into DescriptorNull.Null, so subclasses never receive null. Any other
        /// exception still reaches the caller. Passing null installs a selector that always yields
        /// DescriptorNull.Null.
        /// </summary>
        public IDDMReportBuilder SetDescriptorSelector(Func<IDiagnostic, IDiagnosticDescriptor> descriptorSelector)
        {
            if (descriptorSelector != null)
                DescriptorSelector = (x =>
                {
                    IDiagnosticDescriptor descriptor = null;
                    try { descriptor = descriptorSelector(x); }
                    catch (DescriptorNotFoundException ex) { descriptor = new DescriptorNotFound(ex); }
                    finally { descriptor = descriptor ?? DescriptorNull.Null; }
                    return descriptor;
                });
            else
                DescriptorSelector = _DefaultDescriptorSelector;
            return this;
        }
        protected Func<IDiagnostic, IDiagnosticDescriptor> DescriptorSelector { get; private set; }

        /// <summary>
        /// Null input is ignored. Select converts each simple diagnostic lazily, so the conversion
        /// runs only when the overload matching the adapter's result type enumerates the sequence.
        /// </summary>
        public IDDMReportBuilder AddDiagnostics(IEnumerable<ISimpleDiagnostic> diagnostics)
        {
            if (diagnostics != null)
                AddDiagnostics(diagnostics.Select(x => SimpleDiagnosticAdapter.Standardize(x)));
            return this;
        }

        public virtual bool MustIncludeMessageIdentifier { get; set; }
        public virtual bool MustIncludeDefaultSummary { get; set; }
        public virtual bool MustExpandFixLink { get; set; }

        protected virtual void BuildStepOrganizeParts() { }
        /// <summary>
        /// Starts from the current flags and clears each one as soon as a diagnostic's type blocks
        /// it. The loop stops once both flags are false, and a flag that is already false is never
        /// set back to true. Example: a single diagnostic that blocks calculation but not
        /// electronic filing leaves CanCalc false and CanFile true.
        /// </summary>
        protected virtual void BuildStepCalculateStatuses()
        {
            // CanCalc && CanFile
            bool canCalc = CanCalc;
            bool canFile = CanFile;
            if (canCalc || canFile)
            {
                using (var enumerator = Diagnostics.GetEnumerator())
                    while ((canCalc || canFile) && enumerator.MoveNext())
                    {
                        canCalc &= !BRINEMEX.Utilities.Tools.DataDiagnosticsManagerHelpers.IsDiagnosticBlockingCalc(enumerator.Current.Type);
                        canFile &= !BRINEMEX.Utilities.Tools.DataDiagnosticsManagerHelpers.IsDiagnosticBlockingElectronicFiling(enumerator.Current.Type);
                    }
            }
            CanCalc = canCalc;
            CanFile = canFile;
        }

        /// <summary>
        /// Organizing runs first, so the status pass evaluates whatever the organize step left in
        /// Diagnostics.
        /// </summary>
        public IDDMReport Build()
        {
            BuildStepOrganizeParts();
            BuildStepCalculateStatuses();
            return this;
        }
    }
}

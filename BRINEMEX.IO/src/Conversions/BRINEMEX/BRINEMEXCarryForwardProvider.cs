/*
 * Rolls a BRINEMEX filing forward to a target tax year by chaining two importers. The permanent
 * importer first produces a copy of the filing for the target year. Then, for each applicant, the
 * calculated importer supplies data that is appended to plan 1, which is created if missing, and a
 * CarryForwardImportEvent records that import. The caller's import context is cloned before any
 * change, so the target year and per-applicant globals never leak back. When the permanent import
 * yields nothing, the result is null and no calculated import runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Tools;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Domain;

namespace BRINEMEX.IO.Conversions.BRINEMEX
{
    /// <summary>
    /// An instance of the <see cref="ICarryForwardProvider" /> interface.
    /// </summary>
    public class BRINEMEXCarryForwardProvider : ICarryForwardProvider
    {
        #region Globals

        /// <summary>
        /// The global identifier identifying the tax year of the rolled forward source.
        /// </summary>
        public const string ToYearGlobalName = "toYear";

        /// <summary>
        /// The global identifier identifying the version of the rolled forward source.
        /// </summary>
        public const string ToYearVersionGlobalName = "toYearVersion";

        #endregion

        #region Data Sources

        /// <summary>
        /// The identifier of the data source containing the prior year's filing.
        /// </summary>
        public const string PriorYearDataSourceName = "priorYear";

        /// <summary>
        /// The identifier of the data source containing the prior year's carry forward data (if applicable).
        /// </summary>
        public const string PriorYearCFDataSourceName = "priorYearCF";

        #endregion

        #region Constructors

        /// <summary>
        /// All three arguments are required; an empty or null name, or either importer being null,
        /// raises ArgumentNullException.
        /// </summary>
        public BRINEMEXCarryForwardProvider(string name, IExternalImporter permanentImporter, IPartialImporter calculatedImporter)
        {
            if (string.IsNullOrEmpty(name) || permanentImporter == null || calculatedImporter == null)
            {
                throw new ArgumentNullException();
            }
            Name = name;
            PermanentImporter = permanentImporter;
            CalculatedImporter = calculatedImporter;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The name of the converter.
        /// </summary>
        public string Name { get; private set; }
        protected IExternalImporter PermanentImporter { get; private set; }
        protected IPartialImporter CalculatedImporter { get; private set; }

        #endregion

        #region Implementation: ICarryForwardProvider

        public bool IsSupported(IFileProviderEx provider)
        {
            // Both conditions must hold: the provider is a BaseBRINEMEXDataSource and its
            // SourceIdentifier matches this instance's Name, so each instance serves exactly one
            // source identifier.
            return provider is BaseBRINEMEXDataSource && Name == provider.SourceIdentifier;
        }

        public virtual IFilingData RollForward(IFileProviderEx provider, IImportContext context, short toYear)
        {
            if (!IsSupported(provider))
            {
                throw new ConversionException(ConversionErrorCode.UnsupportedFormat);
            }
            var ds = provider as BaseBRINEMEXDataSource;

            // We can only roll forward to the next year.
            // We allow *this* year in case of partial de-taxing and roll-forward.
            var nextYear = toYear - provider.TaxYear;
            // With a source year Y, a toYear of Y gives 0 and Y+1 gives 1, and both pass; Y-1
            // gives -1 and Y+2 gives 2, and both are rejected.
            if (nextYear < 0 || nextYear > 1)
            {
                throw new ConversionException(ConversionErrorCode.NotSupported);
            }

            ConversionCore.TraceVerboseMessage("Filing '{0}'", ds.SourceFilingID);

            xFiling filing = null;
            ConversionCore.TraceVerboseMessage("Importing permanent data");
            // The clone carries the target year to the importers while the caller's context keeps
            // its own TaxYear; PermanentDataImporter, for example, chooses its structure store
            // from context.TaxYear.
            var rfContext = context.Clone();
            rfContext.TaxYear = toYear;
            var permData = PermanentImporter.Import(provider, rfContext);
            if (permData != null)
            {
                // Copying into a concrete xFiling gives applicants and plans that can be modified
                // below.
                filing = DomainPort.CopyFilingData(permData);

                foreach (var applicant in filing.Applicants)
                {
                    ConversionCore.TraceVerboseMessage("Applicant '{0}'", applicant.ApplicantID);

                    // Calculated data always goes into plan 1; if the permanent import did not
                    // carry that plan, an empty one is added to the applicant.
                    var plan = _GetOrAddProductionPlan(applicant);
                    ConversionCore.TraceData(plan, "CFPerm");

                    ConversionCore.TraceVerboseMessage("Importing calculated data");
                    // A fresh clone per applicant keeps one applicant's ApplicantID, PlanID and
                    // event globals from remaining set for the next. The calculated importer
                    // receives the event through the globals rather than as an argument.
                    var rfContext2 = rfContext.Clone();
                    rfContext2.GlobalValues["ApplicantID"] = applicant.ApplicantID;
                    rfContext2.GlobalValues["PlanID"] = plan.PlanID;
                    var brinemexEvent = CarryForwardImportEvent.CreateCalc(context.Version);
                    rfContext2.GlobalValues["CarryForwardImportEvent"] = brinemexEvent;
                    // ToList runs the import once, so the Any check, the trace and the copy all
                    // see the same items.
                    var calcData = CalculatedImporter.Import(provider, rfContext2).ToList();
                    // The event is marked successful only when at least one calculated item came
                    // back.
                    brinemexEvent.SetStatus(calcData.Any());
                    ConversionCore.TraceData(calcData, "CFCalc");
                    plan.Data.AddRange(DataPort.CopyDatas(calcData));
                    plan.Events.Add((xEvent)brinemexEvent);
                }
                // The tax year is stamped only after every applicant is processed; until then the
                // filing keeps the year returned by the permanent import.
                filing.TaxYear = toYear;
                filing.DateModified = DateTime.UtcNow;
            }
            return filing;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Looks only for PlanID 1 and appends a new plan 1 to the applicant when none exists.
        /// </summary>
        private xPlan _GetOrAddProductionPlan(xApplicant applicant)
        {
            var plan = applicant.Plans.FirstOrDefault(x => x.PlanID == 1);
            if (plan == null)
            {
                plan = _SetupNewPlan(applicant, 1);
                applicant.Plans.Add(plan);
            }
            return plan;
        }

        /// <summary>
        /// Data and Events start as empty lists, so the AddRange and Add calls in RollForward never
        /// meet a null collection.
        /// </summary>
        private xPlan _SetupNewPlan(xApplicant applicant, short planID)
        {
            return new xPlan
            {
                ApplicantID = applicant.ApplicantID,
                PlanID = planID,
                DateModified = DateTime.UtcNow,
                IsRemoved = false,
                Data = new List<Portable.Data.xData>(),
                Events = new List<xEvent>()
            };
        }

        #endregion
    }
}

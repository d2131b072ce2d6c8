using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Domain;

namespace BRINEMEX.IO.Conversions {
    /// <summary>
    /// Just the bare minimum to forward the importers through the pipleine.
    /// </summary>
    public class FragmentImporter : IExternalImporter {

        public FragmentImporter(String name) {
            this.Name = name;

        }

        #region Public Methods

        /// <summary>
        /// Get the name of the fragment -- equals the partial importer's name
        /// </summary>
        public String Name { get; private set; }

        /// <summary>
        /// Returns whether or not the input file type instance supports external
        /// importing into the system's previous state.
        /// </summary>
        public Boolean IsSupported( IFileProviderEx provider ) {
            // A null provider gives a null identifier, which matches only when Name is also null;
            // the constructor does not reject a null name.
            return provider?.SourceIdentifier == this.Name;
        }

        /// <summary>
        /// Performs the external data read of the input content file and returns a
        /// validation result with keyword instance storage for the process.
        /// 
        /// </summary>
        /// <exception cref="System.ArgumentNullException" />
        /// <exception cref="FileNotFoundException"/>
        /// <exception cref="System.IO.FileLoadException" />
        /// <exception cref="ConversionErrorCode.FileReadFailure" />
        /// <exception cref="ConversionErrorCode.ValueObjectCreationFailure" />
        /// <exception cref="ConversionErrorCode.UnknownFileType" />
        /// <exception cref="ConversionErrorCode.TargetFileTypeMismatch" />
        public IFilingData Import(IFileProviderEx provider, IImportContext context) {

            if (!this.IsSupported(provider)) {
                throw new ConversionException(ConversionErrorCode.UnknownFileType);
            }

            xFiling filing = null;

            // The actual parsing is delegated to the partial importer registered for this
            // provider; with none registered the result is null.
            var importer = ConversionCore.GetPartialImporter(provider);
            if (importer != null) {

                var result = importer.Import(provider, context);
                // An import that yields no data gives a null filing, not an empty one.
                if (result.Any()) {

                    // One timestamp is captured so created and modified times are identical across
                    // filing, applicant and plan.
                    var now = DateTime.UtcNow;
                    filing = new xFiling {

                            DateCreated = now, DateModified = now,

                            FilingID = Guid.NewGuid(),
                            TaxType = context.TaxType,
                            TaxYear = context.TaxYear,
                            Version = context.Version,

                            Applicants = new List<xApplicant> {
                                    new xApplicant {

                                            // A single applicant and plan are created, both
                                            // numbered 1, and the plan's ApplicantID must match
                                            // the applicant's.
                                            ApplicantID = 1, DateCreated = now, DateModified = now,

                                            GlobalID = Guid.NewGuid(),

                                            Plans = new List<xPlan> {
                                                    new xPlan {

                                                            ApplicantID = 1, DateModified = now, PlanID = 1,

                                                            Data = DataPort.CopyDatas(result),
                                                            Events = new List<xEvent>{(xEvent)ImportEvent.FromImporter(this, context)}
                                                    }
                                            }
                                    }
                            }
                    };
                }
            }

            return filing;
        }
        #endregion

        /// <summary>
        /// Returns whether or not the implementing source can import all filings in a single
        /// file.
        /// </summary>
        public Boolean CanImportMultiple { get; }
    }
}

/*
 * Builds one DataRequest step by step through chained calls, starting empty or from another
 * request's values. Each call overwrites fields that earlier calls set, so the last call wins.
 * Build passes the accumulated request to a new DataRequest through its request-taking
 * constructor.
 */
using System;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Extensions;

namespace BRINEMEX.IO.Tools
{
    public class DataRequestBuilder
    {
        private readonly DataRequest _built;

        public DataRequestBuilder() => _built = new DataRequest();

        public DataRequestBuilder(IDataRequest other) => _built = new DataRequest(other);

        /// <summary>
        /// Creates a new DataRequest builder with default values
        /// </summary>
        /// <returns>DataRequestBuilder instance with no values defined</returns>
        public static DataRequestBuilder Create() => new DataRequestBuilder();

        /// <summary>
        /// Copies values from specified datarequest as defaults
        /// </summary>
        /// <param name="other">Datarequest to copy</param>
        /// <returns>DataRequestBuilder instance with default values defined</returns>
        public static DataRequestBuilder From(IDataRequest other) => new DataRequestBuilder(other);

        /// <summary>
        /// Overwrites filing ID, tax type, tax year and user ID. A null provider leaves everything
        /// as it was.
        /// </summary>
        public DataRequestBuilder AddProvider(IFileProviderEx provider)
        {
            if (provider != null)
            {
                _built.FilingID = provider.ID;
                _built.TaxType = provider.TaxType;
                _built.TaxYear = provider.TaxYear;
                _built.UserID = provider.UserID;
            }

            return this;
        }

        /// <summary>
        /// A null argument leaves the current value, so optional values can be passed straight
        /// through without checks.
        /// </summary>
        public DataRequestBuilder SetFilingID(Guid? filingID)
        {
            if (filingID.HasValue) { _built.FilingID = filingID.Value; }

            return this;
        }

        public DataRequestBuilder SetApplicantID(short? applicantID)
        {
            if (applicantID.HasValue) { _built.ApplicantID = applicantID.Value; }

            return this;
        }

        public DataRequestBuilder SetPlanID(short? planID)
        {
            if (planID.HasValue) { _built.PlanID = planID.Value; }

            return this;
        }

        /// <summary>
        /// Overwrites the tax type and year that AddProvider may have set, so the order of the two
        /// calls decides which values win.
        /// </summary>
        public DataRequestBuilder AddContext(IImportContext context)
        {
            if (context != null)
            {
                _built.TaxType = context.TaxType;
                _built.TaxYear = context.TaxYear;

                // Applicant and plan IDs are read only when the context has global values. A null
                // result from either getter keeps the current value.
                if (context.GlobalValues?.Any() == true)
                {
                    this.SetApplicantID(context.GetApplicantID());
                    this.SetPlanID(context.GetPlanID());
                }
            }

            return this;
        }

        /// <summary>
        /// The builder keeps its own request, so it can go on being changed and built again after
        /// this call.
        /// </summary>
        public IDataRequest Build() => new DataRequest(_built);
    }
}

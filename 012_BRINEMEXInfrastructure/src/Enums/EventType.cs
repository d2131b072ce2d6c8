using System;
using System.Linq;

namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Represents technical events of the processing layer. Will be serialized and represented in database.
    /// </summary>
    public enum EventType : byte
    {
        /// <summary>
        /// Default for an event with no type.
        /// </summary>
        NA,

        /// <summary>
        /// Import application event, data to application
        /// </summary>
        Import = 10,

        /// <summary>
        /// Export application event, data from application
        /// </summary>
        Export = 11,

        /// <summary>
        /// A tax form is generated, usually the first time a tax data set is created or refreshed
        /// </summary>
        AutoFillCRA = 20,

        /// <summary>
        /// A tax form is refresh with QC MRQ data
        /// </summary>
        AutoFillMRQ = 22,

        /// <summary>
        /// Calculation CF
        /// </summary>
        CalculatedCF = 51,

        /// <summary>
        /// Data Healer
        /// </summary>
        DataHeal = 55,

        /// <summary>
        /// Values are stored in the database; gaps are intentional, so keep existing numbers
        /// unchanged.
        /// </summary>
        DataSource = 56,

        /// <summary>
        /// T1 short subscription taken for a tax file
        /// </summary>
        Subscription = 100,

        /// <summary>
        /// Filing submission event.
        /// </summary>
        Submission = 101,

        Print = 103,

        /// <summary>
        /// An application exception
        /// </summary>
        Exception = 202
	}
}

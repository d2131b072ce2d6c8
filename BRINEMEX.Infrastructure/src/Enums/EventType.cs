using System;
using System.Linq;

namespace BRINEMEX.Infrastructure.Enums
{
    /// <summary>
    /// Represents technical events of the processing layer. Will be serialized and represented in database.
    /// </summary>
    public enum EventType : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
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
        Heal = DataHeal,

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
        Exception = 202,
        // Names the other parts use that this list lacked (new values).
        Archive = 203,
        CalcBestScenario = 204,
        CalcDiagnostics = 205,
        CalcPreview = 206,
        CalcReview = 207,
        CalcRunTime = 208,
        CalculationFinished = 209,
        EvalPlan = 210,
        OverrideLiveValue = 211,
        OverrideLiveXRef = 212,
        PlanCalc = 213,
        ProcessCompute = 216,
        ReceiptFiled = 217,
        Update_Period_Commit_Only = 218,
        Update_Period_Post_Federal = 219,
        filerResult = 220,
	}
}

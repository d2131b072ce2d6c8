/*
 * Live filing held in memory. It has an identity, a version and links to the previous and next
 * filings, along with timestamps and sync stamps. It holds applicants, messages, calc data per
 * level, DDM data and shared globals. Separate reader-writer locks cover applicants, messages and
 * calc data, and each calc accessor has a NoLock twin. Sync takes an IFilingData and applicant
 * data and returns a DateTime.
 */
namespace BRINEMEX.Infrastructure.Interfaces {

    using System;
    using System.Collections.Generic;
    using BRINEMEX.Infrastructure.Enums;

    /// <summary>
    /// Filings cannot be modified once submited
    /// </summary>
    public interface IFiling : ICleanable {
        Guid FilingID { get; }
        TaxTypeEnum TaxType { get; }
        short TaxYear { get; }

        string Version { get; set; }
        /// <summary>
        /// Both links are nullable, so a filing can have no neighbour on either side.
        /// </summary>
        Guid? PrevFilingID { get; set; }
        Guid? NextFilingID { get; set; }

        DateTime DateCreated { get; }
        DateTime DateModified { get; set; }

        DateTime LastSync { get; }

        DateTime LastSyncCheck { get; set; }

        DateTime Sync(IFilingData data, IEnumerable<IApplicantData> refresh);

        System.Threading.ReaderWriterLockSlim LockApplicants { get; }

        System.Threading.ReaderWriterLockSlim LockMessages { get; }

        System.Threading.ReaderWriterLockSlim LockCalcData { get; }

        IEnumerable<IApplicant> Applicants { get; }

        bool HasApplicants();

        bool HasApplicant(int applicantID);

        bool AddApplicant(IApplicant applicant);

        bool RemoveApplicant(int applicantID);

        /// <summary>
        /// Calc data is keyed by a byte level, which allows levels 0 to 255.
        /// </summary>
        Calc.ICalcData GetCalcData(byte level);

        Calc.ICalcData GetCalcDataNoLock(byte level);

        void SetCalcData(Calc.ICalcData calcData, byte level);

        void SetCalcDataNoLock(Calc.ICalcData calcData, byte level);

        IEnumerable<IMessageBase> GetMessages();

        bool AddMessage(IMessageBase message);

        IDDMData DDMData { get; set; }

        IEnumerable<IGlobalLive> SharedGlobals { get; }
    }
}

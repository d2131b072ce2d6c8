/*
 * Holds the tax type, tax year, language and applicant that a report is built for, each set once
 * by one of three constructors.
 */
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using Enums = BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.DDM.Report
{
    public class DDMReportContext : IDDMReportContext
    {
        public DDMReportContext(IDataRequest request)
        {
            TaxType = request.TaxType;
            TaxYear = request.TaxYear;
            Language = request.Language;
            ApplicantID = request.ApplicantID;
        }
        /// <summary>
        /// Copies only the tax type, year and language. ApplicantID keeps its default of 0 here and
        /// in the third constructor, so only the request constructor sets it.
        /// </summary>
        public DDMReportContext(IDDMReportContext other) : this(other.TaxType, other.TaxYear, other.Language) { }
        public DDMReportContext(Enums.TaxTypeEnum taxType, short year, Enums.LanguageEnum language = LanguageEnum.none)
        {
            TaxType = taxType;
            TaxYear = year;
            Language = language;
        }

        public Enums.TaxTypeEnum TaxType { get; private set; }

        public short TaxYear { get; private set; }

        public LanguageEnum Language { get; private set; }

        public short ApplicantID { get; private set; }
    }

}

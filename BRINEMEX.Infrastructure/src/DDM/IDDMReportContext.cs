/*
 * Supplies the tax type, tax year, language and applicant number a diagnostic report is built for.
 */
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.DDM
{
    public interface IDDMReportContext
    {
        TaxTypeEnum TaxType { get; }

        short TaxYear { get; }

        LanguageEnum Language { get; }

        short ApplicantID { get; }
    }
}

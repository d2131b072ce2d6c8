/*
 * DDM state comes in two forms, a read-only view and a builder that extends it. The builder's
 * setters return the builder itself, so calls can be chained. Diagnostics are added one at a time,
 * and Build yields a read-only IDDMData.
 */
namespace BRINEMEX.Infrastructure.Interfaces {
    using BRINEMEX.Infrastructure.DDM;

    public interface IDDMData {
        DDMEvaluationMode EvaluationMode { get; }
        bool IsComplete { get; }
        IDiagnosticBag Diagnostics { get; }
        bool HasCompleteIdentification(short applicantID);
        bool CanCalc { get; }
        /// <summary>
        /// CanFile takes applicantID as int, while the other members take short.
        /// </summary>
        bool CanFile(int applicantID, BRINEMEX.Infrastructure.Enums.FilingType filingType, ITaxService service);
        bool? HasTaxReturn(short applicantID);
    }

    public interface IDDMDataBuilder : IDDMData {
        IDDMDataBuilder SetEvaluationMode(DDMEvaluationMode evalMode);
        IDDMDataBuilder SetTaxReturnFlag(short applicantID, bool flag);
        IDDMDataBuilder UpdateTaxReturnFlags(IDDMData other);
        void AddDiagnostic(BRINEMEX.Infrastructure.DDM.IDiagnostic diagnostic);

        IDDMData Build();
    }
}

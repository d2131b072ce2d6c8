/*
 * Passes a new parameterless CatastrophicFailureDiagnostic, whose only argument is an empty
 * string, to the XmlDiagnostic base constructor.
 */
using System.Xml.XPath;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
namespace BRINEMEX.DDM.Evaluation.Diagnostics
{
        internal sealed class InvalidDiagnosticTypeDiagnostic : XmlEvaluationResult.XmlDiagnostic
        {
            internal InvalidDiagnosticTypeDiagnostic(object specifiedType) : base(new BRINEMEX.DDM.Evaluation.Diagnostics.CatastrophicFailureDiagnostic())
            {
            }
        }
}

/*
 * Checks the request's current applicant and reports at most one diagnostic, with descriptor
 * "DS004", when its name, identifier or date fails validation. Evaluate looks the applicant up by
 * the context's CurrentApplicant, runs all three private validators and calls addDiagnostic at
 * most once. Name and date only need non-blank text. The identifier also needs the mod-10 check
 * when the context is in tax mode.
 */
using System;
using System.Threading;
using System.Linq;
using BRINEMEX.DDM.Evaluation.Functions.String;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Extensions;
namespace BRINEMEX.DDM.Evaluation.Diagnostics
{
    internal class ApplicantDiagnostic
    {
        public static void Evaluate(BRINEMEX.Infrastructure.DDM.IDDMRequest request, System.Action<BRINEMEX.Infrastructure.DDM.IDiagnostic> addDiagnostic, CancellationToken cancellationToken)
        {
            if (request == null || addDiagnostic == null)
            {
                throw new ArgumentNullException();
            }

            cancellationToken.ThrowIfCancellationRequested();
            if (request != null)
            {
                // FirstOrDefault yields null when no applicant has the current ID. The
                // null-conditional reads then pass null to every validator, so all three fail and
                // the diagnostic is raised.
                var currentApplicant = request.Document.Applicants.FirstOrDefault(x => x.ApplicantID == request.Context.CurrentApplicant);
                // The non-short-circuit & runs all three validators even after one has failed, and
                // the diagnostic fires if any of them returns false.
                if (!(_ValidateName(request.Context, currentApplicant?.Name) & _ValidateIdent(request.Context, currentApplicant?.Ident) & _ValidateDate(request.Context, currentApplicant?.Date)))
                {
                    // When no applicant was found, the context's current applicant ID is reported.
                    addDiagnostic(new SimpleMessageDiagnostic(currentApplicant?.ApplicantID ?? request.Context.CurrentApplicant, "DS004"));
                }
            }
        }

        private static bool _ValidateName(IDDMEvaluationContext context, string name)
        {
            bool functionValue = false;
            if (!string.IsNullOrWhiteSpace(name))
            {
                functionValue = true;
            }

            return functionValue;
        }

        private static bool _ValidateIdent(IDDMEvaluationContext context, string ident)
        {
            bool functionValue = false;
            if (!string.IsNullOrWhiteSpace(ident))
            {
                if (context.TaxMode == TaxTypeEnum.Tax)
                {
                    string identDigits = ident;
                    // An 11-character ident whose fourth and eighth characters are the same
                    // non-alphanumeric separator is reduced to its three 3-character groups, so
                    // "123-456-789" becomes "123456789". Other shapes are checked as given.
                    if (ident.Length == 11 && ident[3] == ident[7] && !char.IsLetterOrDigit(ident[3]))
                    {
                        identDigits = ident.Substring(0, 3) + ident.Substring(4, 3) + ident.Substring(8, 3);
                    }

                    if (identDigits != null && identDigits.Span(char.IsDigit) == 9)
                    {
                        functionValue = IsValidMod10Function.InvokeImpl(identDigits);
                    }
                }
                else
                {
                    // Outside tax mode any non-blank identifier is accepted.
                    functionValue = true;
                }
            }

            return functionValue;
        }

        private static bool _ValidateDate(IDDMEvaluationContext context, string date)
        {
            bool functionValue = false;
            if (!string.IsNullOrWhiteSpace(date))
            {
                functionValue = true;
            }

            return functionValue;
        }
    }
}

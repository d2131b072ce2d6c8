using System;
using System.Threading;

namespace BRINEMEX.Infrastructure.DDM
{
    /// <summary>
    /// Represents an element of a parsed rule.
    /// </summary>
    public interface IDDMElement
    {
        /// <summary>
        /// Gets type of this specific element.
        /// </summary>
        string Type { get; }

        /// <summary>
        /// Gets flag indicating whether this element was compiled.
        /// </summary>
        bool IsCompiled { get; }

        /// <summary>
        /// Compiles this element against a context.
        /// </summary>
        /// <param name="context">Compilation context</param>
        void Compile(IDDMCompilationContext context);

        /// <summary>
        /// Evaluates this element.
        /// </summary>
        /// <param name="context">The environment for this evaluation.</param>
        /// <param name="addDiagnostic">Lambda for adding diagnostics</param>
        /// <param name="cancellationToken">Cancellation token for a multithreaded environment.</param>
        void Evaluate(IDDMEvaluationContext context, Action<IDiagnostic> addDiagnostic, CancellationToken cancellationToken);
    }
}

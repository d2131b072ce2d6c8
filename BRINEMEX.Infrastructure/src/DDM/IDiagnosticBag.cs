using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.DDM
{
    /// <summary>
    /// Represents a collection of diagnostics.
    /// </summary>
    public interface IDiagnosticBag : ICollection<IDiagnostic>
    {
        /// <summary>
        /// Adds every diagnostic of a sequence.
        /// </summary>
        void AddRange(IEnumerable<IDiagnostic> diagnostics);
    }
}

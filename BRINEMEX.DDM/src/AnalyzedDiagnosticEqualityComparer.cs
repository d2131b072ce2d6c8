/*
 * Compares analyzed diagnostics by Type first, deferring to the base diagnostic comparison only
 * when both types match.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.DDM
{
    public class AnalyzedDiagnosticEqualityComparer : DiagnosticEqualityComparer, IEqualityComparer<IAnalyzedDiagnostic>
    {
        public bool Equals(IAnalyzedDiagnostic x, IAnalyzedDiagnostic y)
        {
            if (x != null && y != null && x.Type == y.Type)
                return base.Equals(x, y);
            // Reached when either is null or the types differ, so this is true only when both are
            // null.
            return (x == null && y == null);
        }

        public int GetHashCode(IAnalyzedDiagnostic obj)
        {
            if (obj == null)
                return 0;

            // Null hashes to 0.
            return obj.Type.GetHashCode() + base.GetHashCode(obj);
        }
    }
}

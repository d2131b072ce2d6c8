/*
 * Compares diagnostics by content: two are equal when applicant ID, descriptor ID (ordinal),
 * jurisdiction, argument sequence and location all match, with locations compared by a
 * LocationComparer using the ContainsLastIdenticalPath strategy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.DDM
{
    public class DiagnosticEqualityComparer : EqualityComparer<IDiagnostic>
    {
        private readonly StringComparer _StringComparer = StringComparer.Ordinal;
        private readonly LocationComparer _LocationComparer = new LocationComparer(InstanceMatchingStrategyEnum.ContainsLastIdenticalPath);
        public override bool Equals(IDiagnostic x, IDiagnostic y)
        {
            if (x != null && y != null)
            {
                if (Object.ReferenceEquals(x, y))
                {
                    return true;
                }
                else
                {
                    if (x.ApplicantID == y.ApplicantID && 
                        this._StringComparer.Equals(x.DescriptorId, y.DescriptorId))
                    {
                        if (x.Jurisdiction == y.Jurisdiction && 
                            ArgumentsEqual(x.Arguments, y.Arguments) &&
                            this._LocationComparer.Equals(x.GetLocation, y.GetLocation))
                        {
                            return true;
                        }
                    }
                }
            }
            // Reached when either side is null or a field differs, so this is true only when both
            // are null.
            return x == null && y == null;
        }

        /// <summary>
        /// Arrays of different length, or with one side null, fall through to false; same-length
        /// arrays compare element by element with each element's Equals.
        /// </summary>
        private static bool ArgumentsEqual(object[] x, object[] y)
        {
            if (x != null && y != null && x.Length == y.Length)
            {
                return (x == y) || x.SequenceEqual(y);
            }
            return x == null && y == null;
        }

        /// <summary>
        /// Sums the hashes of the compared fields but uses only the argument count, not the
        /// argument values, so it stays consistent with Equals: diagnostics that differ only in
        /// argument values hash the same yet compare unequal. Null gives 0.
        /// </summary>
        public override int GetHashCode(IDiagnostic obj)
        {
            int hashCode = 0;
            if (obj != null)
            {
                hashCode += obj.ApplicantID;
                hashCode += this._StringComparer.GetHashCode(obj.DescriptorId);
                hashCode += obj.Jurisdiction.GetHashCode();
                hashCode += this._LocationComparer.GetHashCode(obj.GetLocation);
                hashCode += (obj.Arguments != null) ? obj.Arguments.Length : 0;
            }
            return hashCode;
        }
    }
}

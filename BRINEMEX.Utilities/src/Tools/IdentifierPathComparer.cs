/*
 * Equality for IdentifierPath objects: both paths need the same Start, and their Identifier lists
 * are compared element by element with an IdentifierComparer built from the same strategy. The
 * ContainsLastIdenticalPath strategy relaxes this to comparing only the common tail of the two
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Utilities.Tools
{
    public class IdentifierPathComparer : InstanceComparer, IEqualityComparer<IdentifierPath>
    {
        public IdentifierPathComparer(InstanceMatchingStrategyEnum instanceMatchingStrategy) : base(instanceMatchingStrategy)
        {
        }

        public static bool AreEqual(IdentifierPath x, IdentifierPath y, InstanceMatchingStrategyEnum instanceMatchingStrategy)
        {
            // null test
            if (Object.ReferenceEquals(x, null))
            {
                return Object.ReferenceEquals(y, null);
            }

            // reference equality test
            // next line implicitly causes second null test and not (!) redundant
            if (Object.ReferenceEquals(x, y))
            {
                return true;
            }

            // With ContainsLastIdenticalPath only the last n identifiers are compared, n being the
            // shorter length: paths [A,B,C] and [B,C] give n = 2 and compare [B,C] with [B,C],
            // while an empty path gives n = 0, so only Start is checked.
            if (y != null && instanceMatchingStrategy == InstanceMatchingStrategyEnum.ContainsLastIdenticalPath)
            {
                var xs = x.GetPath.ToList();
                var ys = y.GetPath.ToList();
                int n = Math.Min(xs.Count, ys.Count);
                return x.Start == y.Start && xs.Skip(xs.Count - n).SequenceEqual(ys.Skip(ys.Count - n), new IdentifierComparer(instanceMatchingStrategy));
            }

            return (y!=null && x.Start == y.Start && x.GetPath.SequenceEqual(y.GetPath, new IdentifierComparer(instanceMatchingStrategy)));
        }

        public bool Equals(IdentifierPath x, IdentifierPath y)
        {
            return AreEqual(x, y, this.InstanceMatchingStrategy);
        }

        public int GetHashCode(IdentifierPath obj)
        {
            if (Object.ReferenceEquals(obj, null))
            {
                return 0;
            }

            // Hashing on Start agrees with both branches of AreEqual, since each requires equal
            // Start.
            return (int)obj.Start;
        }
    }
}

/*
 * Equality for Identifier objects, usable with LINQ and hashed collections: the instance Equals
 * forwards to static AreEqual with the strategy kept by the InstanceComparer base. Identifiers
 * match when Type agrees, AreInstancesEqual accepts their instances, and their parts match
 * pairwise under IdentifierPartComparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Utilities.Tools
{
    public class IdentifierComparer : InstanceComparer, IEqualityComparer<Identifier>
    {
        public IdentifierComparer(InstanceMatchingStrategyEnum instanceMatchingStrategy) : base(instanceMatchingStrategy)
        {
        }

        /// <summary>
        /// Parts are sorted by Key on both sides first, so part order does not matter, but the part
        /// counts must match.
        /// </summary>
        public static bool AreEqual(Identifier x, Identifier y, InstanceMatchingStrategyEnum instanceMatchingStrategy = InstanceMatchingStrategyEnum.IgnoreInstances)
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

            // any additional tests not relevant are within the IdentifierPartComparer
            return (y!=null && x.Type == y.Type && AreInstancesEqual(x.Instance, y.Instance, instanceMatchingStrategy) && x.GetParts.OrderBy(z => z.Key).SequenceEqual(y.GetParts.OrderBy(z => z.Key), new IdentifierPartComparer()));
        }

        public bool Equals(Identifier x, Identifier y)
        {
            return AreEqual(x, y, InstanceMatchingStrategy);
        }

        public int GetHashCode(Identifier obj)
        {
            if (Object.ReferenceEquals(obj, null))
            {
                return 0;
            }

            // Hashing on Type alone agrees with AreEqual, which requires equal Types.
            return (int)obj.Type;
        }
    }
}

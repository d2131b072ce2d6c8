/*
 * Equality for ILocation values: both must share ApplicantID and PlanID, and their TOC and field
 * paths must each match through IdentifierPathComparer under the comparer's strategy. GetHashCode
 * packs those same four keys into one int.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Utilities.Tools
{
    public class LocationComparer : InstanceComparer, IEqualityComparer<ILocation>
    {
        public LocationComparer(InstanceMatchingStrategyEnum instanceMatchingStrategy) : base(instanceMatchingStrategy)
        {
        }

        public static bool AreEqual(ILocation x, ILocation y, InstanceMatchingStrategyEnum instanceMatchingStrategy)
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

            return (y != null && x.ApplicantID == y.ApplicantID && x.PlanID == y.PlanID && IdentifierPathComparer.AreEqual(x.GetTocPath, y.GetTocPath, instanceMatchingStrategy) && IdentifierPathComparer.AreEqual(x.GetFieldPath, y.GetFieldPath, instanceMatchingStrategy));
        }

        public bool Equals(ILocation x, ILocation y)
        {
            return AreEqual(x, y, this.InstanceMatchingStrategy);
        }

        public int GetHashCode(ILocation obj)
        {
            int x = 0;

            if (!Object.ReferenceEquals(obj, null))
            {
                // Each key is cast to a byte, keeping only its low 8 bits, and the four bytes are
                // read as an int in machine byte order; on a little-endian machine ApplicantID 1,
                // PlanID 2 and Starts 3 and 4 give 0x04030201. A null path contributes 0.
                x = BitConverter.ToInt32(new byte[] {(byte)obj.ApplicantID, (byte)obj.PlanID,
                    (byte)((obj.GetTocPath != null) ? obj.GetTocPath.Start : 0),
                    (byte)((obj.GetFieldPath != null) ? obj.GetFieldPath.Start : 0)
                }, 0);
            }

            return x;
        }
    }
}

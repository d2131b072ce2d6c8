/*
 * Equality for single IdentifierPart values, which IdentifierComparer applies to its sorted parts.
 * Parts match when Key and Type agree and their Val values agree in the way that Type selects.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Utilities.Tools
{
    public class IdentifierPartComparer : IEqualityComparer<IdentifierPart>
    {
        public static bool AreEqual(IdentifierPart x, IdentifierPart y)
        {
            if (Object.ReferenceEquals(x, null))
            {
                return Object.ReferenceEquals(y, null);
            }

            // next line implicitly causes second null test and not (!) redundant
            if (Object.ReferenceEquals(x, y))
            {
                return true;
            }

            // resolving enum value (int) to concrete type requires pattern matching below
            if (!Object.ReferenceEquals(y, null) && x.Key == y.Key && x.Type == y.Type)
            {
                // Any Type other than String or Int32 falls through to false, so such parts are
                // equal only when they are the same reference.
                switch (x.Type)
                {
                    case PartType.String:
                        return Object.Equals(x.Val, y.Val);
                    case PartType.Int32:
                        // Val is unboxed to int here, so a non-null Val on an Int32 part must hold
                        // an int, or the cast throws InvalidCastException.
                        return ((x.Val == null) && (y.Val == null)) || ((x.Val != null) && (y.Val != null) && ((int)x.Val == (int)y.Val));
                }
            }

            return false;
        }

        public bool Equals(IdentifierPart x, IdentifierPart y)
        {
            return AreEqual(x, y);
        }

        public int GetHashCode(IdentifierPart obj)
        {
            if (Object.ReferenceEquals(obj, null))
            {
                return 0;
            }

            // Hashing on Key agrees with AreEqual, which requires equal Keys.
            return (int)obj.Key;
        }
    }
}

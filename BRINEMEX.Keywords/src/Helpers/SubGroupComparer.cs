/*
 * Compares subgroup definitions with each other and with group data, extending the group comparer
 * with a subgroup-specific rule.
 */
using System;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.Helpers
{
    class SubGroupComparer : GroupComparer, ISubGroupComparer
    {
        public static bool Equal(ISubGroupDefinition x, ISubGroupDefinition y)
        {
            return new SubGroupComparer().Equals(x, y);
        }

        public static bool Equal(ISubGroupDefinition x, IGroupData y)
        {
            return new SubGroupComparer().Equals(x, y);
        }
        /// <summary>
        /// Routes subgroup definitions to the subgroup rule below and any other definition to the
        /// base group comparison.
        /// </summary>
        public override bool Equals(IGroupDefinition x, IGroupData y)
        {
            var sub = x as ISubGroupDefinition;
            if (sub == null) return base.Equals(x, y);
            return this.Equals(sub, y);
        }

        /// <summary>
        /// Matches when group ID and type agree on both sides; two nulls also match, but one null
        /// does not.
        /// </summary>
        public bool Equals(ISubGroupDefinition x, IGroupData y)
        {
            if (x != null && y != null && x.GroupID == y.GroupID && x.GroupType == y.Type) return true;
            if (x == null && y == null) return true;
            return false;
        }

        public bool Equals(ISubGroupDefinition x, ISubGroupDefinition y)
        {
            if (base.Equals(x, y)) return true;
            if (x == null && y == null) return true;
            return false;
        }



        public int GetHashCode(ISubGroupDefinition obj)
        {
            if (obj == null) return 0;
            // Hashes the formatted type followed by the ID; null hashes to 0.
            return String.Format("{0}{1}", obj.GroupType, obj.GroupID).GetHashCode();
        }
    }
}

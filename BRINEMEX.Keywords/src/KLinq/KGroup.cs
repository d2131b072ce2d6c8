/*
 * Represents a keyword group identified by a GroupID from 1 to 32767. The group keeps no keyword
 * list of its own. Instead it filters the owning dictionary's keywords whose Group equals this
 * group. Equality and the hash code both rest on GroupID alone. GroupHeader is the first such
 * keyword, and MaxOccurs is read from it, falling back to 1 for an empty group.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.KLinq
{
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    public class KGroup : KDictionaryItem, IEquatable<KGroup>, IGroupDefinition
    {


        #region Constructor
        internal KGroup(IKeywordDictionary dictionary, int groupId)
            : base(dictionary)
        {
            // The range 1..32767 guarantees that the narrowing cast to short keeps the value.
            if (groupId <= 0 || groupId > Int16.MaxValue)
            {
                throw new ArgumentException(groupId.ToString());
            }
            GroupID = (short)groupId;
        }
        #endregion

        public int GroupID { get; private set; }


        public virtual char GroupType { get { return 'G'; } }

        public IKeywordDefinition GroupHeader
        {
            get
            {
                return Keywords.FirstOrDefault();
            }
        }

        public virtual IEnumerable<IKeywordDictionaryItem> Items
        {
            get
            {
                foreach (var keyword in Keywords)
                {
                    yield return keyword;
                    // Each subgroup is yielded right after the branch keyword that owns it.
                    // Branches whose SubGroup is null yield only the keyword.
                    if (keyword.IsSubGroupBranch && keyword.SubGroup != null)
                    {
                        yield return keyword.SubGroup;
                    }
                }
            }
        }

        public int MaxOccurs
        {
            get
            {
                var output = 1;
                var rootkeyword = GroupHeader;
                if (rootkeyword != null)
                {
                    output = rootkeyword.MaxOccurs;
                }
                return output;
            }
        }

        public virtual IEnumerable<IKeywordDefinition> Keywords
        {
            // The whole dictionary is scanned on every enumeration. Each keyword's Group is
            // matched through Equals, which means matched by GroupID.
            get { return Dictionary.Keywords.Where(x => Equals(x.Group)); }
        }


        public bool Equals(KGroup other)
        {
            // Two groups with the same GroupID are equal even when they come from different
            // dictionaries or have different GroupType values.
            return other != null && other.GetHashCode() == GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as KGroup);
        }

        public override int GetHashCode()
        {
            return GroupID;
        }


        private string _DebuggerDisplay
        {
            get
            {
                return string.Format("G{0}", this.GroupID);
            }
        }

    }
}

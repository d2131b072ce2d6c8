/*
 * Defines a serializable snapshot of a session: identity flags, a flat list of globals, the
 * table-of-contents tree, the structure tree, and three hash-keyed tables of expressions,
 * relevances and validations. Tree nodes do not embed these shared definitions. They hold integer
 * hashes that index the dictionaries, so a definition used in many places is stored once and
 * referenced wherever it appears. Packer fills an instance from a live root. UnPacker reads it
 * back, either into plain data objects or by merging flags onto existing live items matched by
 * identifier.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Packed
{
    [Serializable()]
    public class PackedSession
    {
        public PackedSession()
        {
        }

        /// <summary>
        /// Set by Packer from the UTC time of packing: the sortable seconds text, a colon, then
        /// three-digit milliseconds.
        /// </summary>
        public string DataVersion { get; set; }
        public short ApplicantID { get; set; }
        public short PlanID { get; set; }
        public bool Triggered { get; set; }
        public bool Primary { get; set; }

        public List<PackedGlobal> Globals { get; set; } = new List<PackedGlobal>();
        public List<PackedToc> Toc { get; set; } = new List<PackedToc>();
        public List<PackedStructure> Structure { get; set; } = new List<PackedStructure>();
        /// <summary>
        /// Keyed by the expression's hash; PackedGlobal.ExpressionHash and the ExpressionReferences
        /// lists of toc and structure nodes point into this table.
        /// </summary>
        public Dictionary<int, PackedExpression> Expressions { get; set; } = new Dictionary<int, PackedExpression>();
        /// <summary>
        /// Keyed by relevance hash and reached only through PackedValidation.RelevanceReference.
        /// </summary>
        public Dictionary<int, PackedRelevance> Relevances { get; set; } = new Dictionary<int, PackedRelevance>();
        /// <summary>
        /// Keyed by validation hash; referenced from both PackedValue.ValidationReferences and
        /// PackedStructure.RulesReferences.
        /// </summary>
        public Dictionary<int, PackedValidation> Validations { get; set; } = new Dictionary<int, PackedValidation>();

        [Serializable()]
        public class PackedGlobal : PackedSession.PackedHelper
        {
            public string Key { get; set; }
            public string Value { get; set; }
            /// <summary>
            /// Starts as Unspecified until Packer copies the live global's type.
            /// </summary>
            public Infrastructure.Enums.ValType Type { get; set; } = Infrastructure.Enums.ValType.Unspecified;
            public bool? Shared { get; set; }
            /// <summary>
            /// Null when the global has no expression; otherwise a key into Expressions.
            /// </summary>
            public int? ExpressionHash { get; set; } = null;
        }

        [Serializable()]
        public class PackedToc : PackedSession.PackedHelper
        {
            public PackedID ID { get; set; }
            public Infrastructure.Enums.TocType Type { get; set; }
            public bool Template { get; set; }
            public short Index { get; set; }
            public short? MaxOccurs { get; set; }

            /// <summary>
            /// Page through SortValue are filled by Packer only for non-template entries that
            /// implement ITocLive; for other entries they keep their defaults.
            /// </summary>
            public string Page { get; set; }
            public string Value { get; set; }
            public bool IsRelevant { get; set; }
            public bool IsVisible { get; set; }
            public bool IsEnabled { get; set; }
            public string Label { get; set; }
            public string Tooltip { get; set; }
            public string SortValue { get; set; }

            public List<PackedToc> Children { get; set; } = new List<PackedToc>();
            /// <summary>
            /// Hashes of the linked structures, the same values Packer stores as
            /// PackedStructure.Hash when it packs those structure objects.
            /// </summary>
            public List<int> StructureReferences { get; set; } = new List<int>();
            public List<int> ExpressionReferences { get; set; } = new List<int>();
        }

        [Serializable()]
        public class PackedStructure : PackedSession.PackedHelper
        {
            public PackedID ID { get; set; }
            public bool Static { get; set; }
            public bool Template { get; set; }
            public bool IsRelevant { get; set; }
            public short? MaxOccurs { get; set; }
            /// <summary>
            /// IsVisible, IsRemoved, Page, IsJur, IsSubset and EnumState are filled by Packer only
            /// for non-static items that implement IStructureLive.
            /// </summary>
            public bool IsVisible { get; set; }
            public bool IsRemoved { get; set; }
            public string Page { get; set; }
            public bool IsJur { get; set; }
            public bool IsSubset { get; set; }
            public ushort? EnumState {get;set;}
            public int? RelevanceReference { get; set; } = null;

            public List<PackedStructure> Children { get; set; } = new List<PackedStructure>();
            public List<PackedValue> Values { get; set; } = new List<PackedValue>();
            public List<PackedNote> Notes { get; set; } = new List<PackedNote>();
            /// <summary>
            /// Hashes of the linked toc items, matching the PackedToc.Hash that Packer gives the
            /// same objects.
            /// </summary>
            public List<int> TocReferences { get; set; } = new List<int>();
            public List<int> ExpressionReferences { get; set; } = new List<int>();
            /// <summary>
            /// Structure-level rules share the Validations table with value-level validations, so
            /// one rule can be referenced from both.
            /// </summary>
            public List<int> RulesReferences { get; set; } = new List<int>();
        }

        [Serializable()]
        public class PackedValue : PackedSession.PackedHelper
        {
            /// <summary>
            /// Stays true unless Packer finds that the source value implements IValueLive.
            /// </summary>
            public bool Static { get; set; } = true;
            public byte ID { get; set; }
            public Infrastructure.Enums.ValType Type { get; set; }
            public Infrastructure.Enums.InputType Input { get; set; }
            public bool IsEnabled { get; set; }
            public bool IsVisible { get; set; }
            /// <summary>
            /// Holds the live value's raw object; UnPacker turns it into a string with
            /// Conversion.ConvertToString.
            /// </summary>
            public object Value { get; set; }
            public object Default { get; set; }
            public bool Required { get; set; }

            public List<int> ValidationReferences { get; set; } = new List<int>();
        }

        /// <summary>
        /// Has no hash because Packer stores notes inline in their structure and never looks them
        /// up in a shared table.
        /// </summary>
        [Serializable()]
        public class PackedNote
        {
            public Infrastructure.Enums.NoteFlag? Flag { get; set; }
            public string Note { get; set; }
            public byte? Priority { get; set; }
            public DateTime DateCreated { get; set; }
            public DateTime DateModified { get; set; }
            public Guid? ModifiedBy { get; set; }
            public bool IsRemoved { get; set; }
        }

        [Serializable()]
        public class PackedSubscribe : PackedSession.PackedBase
        {
            public Infrastructure.Enums.ExpressionProperty Property { get; set; }
            public Infrastructure.Enums.HelperType HelperType { get; set; }
            public int? HelperHash { get; set; }
            public int? ExpressionHash { get; set; }
        }

        [Serializable()]
        public class PackedValidation : PackedSession.PackedBase
        {
            public Infrastructure.Enums.ValueValidationType Type { get; set; } 
            public object Value { get; set; } 
            public string Param { get; set; } 
            public string DescriptorID { get; set; } 
            public int? RelevanceReference { get; set; } = null;
        }

        [Serializable()]
        public class PackedExpression : PackedSession.PackedBase
        {
            public string ID { get; set; }
            public bool Subscribe { get; set; } = true;
            public string Part { get; set; }
        }

        [Serializable()]
        public class PackedRelevance : PackedSession.PackedBase
        {
            public List<PackedRelevancePart> Includes { get; set; } = new List<PackedRelevancePart>();
            public List<PackedRelevancePart> Excludes { get; set; } = new List<PackedRelevancePart>();
        }

        [Serializable()]
        public class PackedRelevancePart : IRelevancePart
        {
            public Infrastructure.Enums.RelevanceType Type { get; set; }
            public uint Value { get; set; }
        }

        /// <summary>
        /// Holds the identifier printed without its XPath part, with the instance number kept
        /// separately; UnPacker caches parsed identifiers by String and reapplies Instance.
        /// </summary>
        [Serializable()]
        public class PackedID
        {
            public string String { get; set; }
            public short? Instance { get; set; }
        }

        /// <summary>
        /// PackedGlobal, PackedToc, PackedStructure and PackedValue derive from this empty type,
        /// while the shared table entries derive from PackedBase directly.
        /// </summary>
        [Serializable()]
        public class PackedHelper : PackedSession.PackedBase
        {
        }

        [Serializable()]
        public class PackedBase
        {
            /// <summary>
            /// Packer sets this to the source object's GetHashCode; for entries in the shared
            /// tables it is also the dictionary key.
            /// </summary>
            public int Hash { get; set; }
        }
    }
}

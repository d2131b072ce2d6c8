/*
 * Holds data for one structure as a tree: each node has an identifier, child nodes, typed values,
 * notes, removal and override flags and a page name. The Get members expose the same lists through
 * IStructureData, and the debugger shows the identifier as printed by IDT.Print.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable.Common;

namespace BRINEMEX.Portable.Data
{
    [DataContract]
    [Serializable]
    [DebuggerDisplay("{GetDebuggerDisplay(),nq}")]
    public class xData : IStructureData
    {
        [DataMember]
        public xIdentifier ID { get; set; }
        [DataMember]
        public List<xData> Children { get; set; }
        [DataMember]
        public List<xVal> Values { get; set; }
        [DataMember]
        public List<xNote> Notes { get; set; }
        [DataMember]
        public bool IsRemoved { get; set; }
        /// <summary>
        /// Serialized, but unlike IsRemoved it has no Get member in this class.
        /// </summary>
        [DataMember]
        public bool IsOverridden { get; set; }
        [DataMember]
        public string Page { get; set; }


        [IgnoreDataMember]
        public Identifier GetID { get { return ID; } }
        [IgnoreDataMember]
        public IEnumerable<IStructureData> GetChildren { get { return Children; } }
        [IgnoreDataMember]
        public IEnumerable<IValueData> GetValues { get { return Values; } }
        [IgnoreDataMember]
        public IEnumerable<IStructureNote> GetNotes { get { return Notes; } }
        [IgnoreDataMember]
        public bool GetIsRemoved { get { return IsRemoved; } }
        [IgnoreDataMember]
        public string GetPage { get { return Page; } }

        /// <summary>
        /// Used only by the DebuggerDisplay attribute, so it affects what the debugger shows and
        /// not how the program runs.
        /// </summary>
        private string GetDebuggerDisplay()
        {
            return IDT.Print(ID);
        }
    }
}

/*
 * A plan for one applicant, keyed by ApplicantID and PlanID. It holds a list of xData trees, a
 * list of events, a modified time and a removal flag, all exposed through IPlanData.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable.Common;
using BRINEMEX.Portable.Data;

namespace BRINEMEX.Portable.Domain
{
    [DataContract]
    [Serializable]
    public class xPlan : IPlanData
    {
        /// <summary>
        /// Starts with an empty event list and IsRemoved false, but leaves Data null, so GetData
        /// returns null until Data is assigned.
        /// </summary>
        public xPlan()
        {
            IsRemoved = false;
            Events = new List<xEvent>();
        }

        [DataMember]
        public short ApplicantID { get; set; }
        [DataMember]
        public short PlanID { get; set; }
        [DataMember]
        public bool IsRemoved { get; set; }
        [DataMember]
        public DateTime DateModified { get; set; }

        [DataMember]
        public List<xData> Data { get; set; }

        [DataMember]
        public List<xEvent> Events { get; set; }

        [IgnoreDataMember]
        public IEnumerable<IStructureData> GetData { get { return Data; } }
        [IgnoreDataMember]
        public IEnumerable<IEventData> GetEvents { get { return Events; } }
    }
}

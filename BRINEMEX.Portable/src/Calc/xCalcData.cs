/*
 * Carries the result of a calculation run: a list of diagnostics, a list of returned data, a UTC
 * creation time and a version string. These are serialized as a data contract and exposed
 * read-only through ICalcData, whose getters return the same list instances.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces.Calc;
using BRINEMEX.Infrastructure.Interfaces.Modules;
using BRINEMEX.Portable.Common;

namespace BRINEMEX.Portable.Calc
{
    [DataContract]
    public class xCalcData : ICalcData
    {
        /// <summary>
        /// Starts both lists empty so callers can add to them at once, and stamps the creation time
        /// in UTC; Version stays null until assigned.
        /// </summary>
        public xCalcData()
        {
            ReturnData = new List<xReturnData>();
            Diags = new List<xCalcDiagnostic>();
            Timestamp = DateTime.UtcNow;
        }

        [DataMember]
        public List<xCalcDiagnostic> Diags { get; set; }
        [DataMember]
        public List<xReturnData> ReturnData { get; set; }
        [DataMember]
        public DateTime Timestamp { get; set; }
        [DataMember]
        public string Version { get; set; }


        [IgnoreDataMember]
        public IEnumerable<IDiagnostic> GetDiags { get { return Diags; } }
        [IgnoreDataMember]
        public IEnumerable<IReturnData> GetReturnData { get { return ReturnData; } }
    }
}

/*
 * Serializable online-filing summary that implements IFilingSummary through pairs of members. Each
 * lower-case data member is what gets serialized and holds the concrete portable types. Each
 * capitalised interface member is ignored by the serializer and reads from or writes to its data
 * member. The CurrentService and Values setters run incoming items through
 * OtherPort.CopyTaxService and CommonPort.CopyGlobalValue before storing them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure;

namespace BRINEMEX.Portable.Online {
    [DataContract]
    public class xFilingSummary : BRINEMEX.Infrastructure.Interfaces.IFilingSummary {
        [DataMember]
        public List<xFilingResult> getResults { get; set; }

        [IgnoreDataMember]
        public IEnumerable<BRINEMEX.Infrastructure.Interfaces.IFilingResult> GetResults {
            // Returns the stored list itself, or null if none was set.
            get { return getResults; }
        }

        [DataMember]
        public Dictionary<xTaxService, xFilingResult> getSuccesses { get; set; }

        [IgnoreDataMember]
        public IDictionary<BRINEMEX.Infrastructure.ITaxService, BRINEMEX.Infrastructure.Interfaces.IFilingResult> GetSuccesses {
            get {
                // Builds a new dictionary on every read, so edits to the result don't reach
                // getSuccesses; a null getSuccesses yields null.
                return getSuccesses?.Select(d => new KeyValuePair<ITaxService, BRINEMEX.Infrastructure.Interfaces.IFilingResult>(d.Key, d.Value)).ToDictionary(k => k.Key, k => k.Value);
            }
        }

        [DataMember]
        public BRINEMEX.Infrastructure.Enums.FilingType CurrentType { get; set; }

        [DataMember]
        public List<xTaxService> currentServices { get; set; }

        [IgnoreDataMember]
        public IEnumerable<ITaxService> CurrentServices {
            get { return currentServices; }
        }

        [DataMember]
        public xTaxService currentService { get; set; }

        [IgnoreDataMember]
        public ITaxService CurrentService {
            get { return currentService; }
            set { currentService = OtherPort.CopyTaxService(value); }
        }

        [DataMember]
        public List<BRINEMEX.Infrastructure.Enums.OnlineOption> options { get; set; }
        [IgnoreDataMember]
        public IEnumerable<BRINEMEX.Infrastructure.Enums.OnlineOption> Options {
            get { return options; }
            // A null value stores null; otherwise the sequence is copied into a new list, so later
            // changes to the source don't show here.
            set => options = value?.ToList();
        }

        [DataMember]
        public List<BRINEMEX.Portable.Common.xGlobalValue> values { get; set; }

        [IgnoreDataMember]
        public IEnumerable<BRINEMEX.Infrastructure.Interfaces.IGlobalValue> Values {
            get { return values; }
            set => values = value?.Select(item => CommonPort.CopyGlobalValue(item)).ToList();
        }
    }
}

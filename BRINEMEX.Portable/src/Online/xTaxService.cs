/*
 * Serializable carrier for ITaxService data: a jurisdiction, a name, two identifiers, active and
 * unlimited flags, and nullable effective and ending times. It only stores these values and has no
 * logic of its own.
 */
using System;
using sys = System.Diagnostics;
using System.Runtime.Serialization;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable.Online {
    [DataContract]
    public class xTaxService : ITaxService {
        [DataMember]
        public BRINEMEX.Infrastructure.Enums.FilingService Jurisdiction { get; set; }

        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public Boolean Active { get; set; }

        [DataMember]
        public Boolean Unlimited { get; set; }

        [DataMember]
        public DateTime? Effective { get; set; }

        [DataMember]
        public DateTime? Ending { get; set; }

        [DataMember]
        public String ID { get; set; }

        [DataMember]
        public String ShortID { get; set; }
    }
}

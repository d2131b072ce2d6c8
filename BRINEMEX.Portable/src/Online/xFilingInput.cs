/*
 * Carries a list of global values and calculated return data together as one data-contract payload
 * for online filing.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRINEMEX.Portable.Online
{
    [DataContract]
    public class xFilingInput
    {
        [DataMember]
        public List<Common.xGlobalValue> Globals { get; set; }
        [DataMember]
        public Calc.xReturnData ReturnData { get; set; }
    }
}

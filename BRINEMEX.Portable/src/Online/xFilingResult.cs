/*
 * Serializable outcome of one transmitted filing, exposed through IFilingResult. It holds the
 * type, jurisdiction, service, name, identifier, date string, success flag, transmit time,
 * message, confirmation and transaction values, hash, error codes, balance, snapshot and stream.
 * ResultPort.CopyResult turns an IFilingResult into xResult, which has the same members except
 * CVIndicator, so that value is lost in the copy.
 */
namespace BRINEMEX.Portable.Online
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Infrastructure.Enums;
    using Infrastructure.Interfaces;

    [DataContract]
    public class xFilingResult : IFilingResult
    {
        [DataMember]
        public FilingType Type { get; set; }

        [DataMember]
        public FilingService Jurisdiction { get; set; }

        [DataMember]
        public String Service { get; set; }

        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public String Ident { get; set; }

        /// <summary>
        /// The date is stored as a string, separate from the Transmitted DateTime below.
        /// </summary>
        [DataMember]
        public String Date { get; set; }

        [DataMember]
        public Boolean Success { get; set; }

        [DataMember]
        public DateTime Transmitted { get; set; }

        [DataMember]
        public String Message { get; set; }

        [DataMember]
        public String Confirmation { get; set; }

        [DataMember]
        public String Transaction { get; set; }

        [DataMember]
        public String Hash { get; set; }

        [DataMember]
        public String CVIndicator { get; set; }

        [DataMember]
        public IDictionary<String, String> ErrorCodes { get; set; }

        [DataMember]
        public Decimal Balance { get; set; }

        [DataMember]
        public Guid Snapshot { get; set; }

        [DataMember]
        public String Stream { get; set; }
    }
}

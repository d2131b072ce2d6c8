/*
 * Serializable wrapper for e-file XML output plus a success flag that completion checks can
 * overwrite.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace Modules.TX.Map.EFILE.Models
{
    [DataContract]
    public class EfileXmlData {
        public static EfileXmlData Create( XDocument data ) {
            // Null input gives null; otherwise IsSuccess starts as true because the data is known
            // to be non-null.
            return data != null ? new EfileXmlData { Data = data, IsSuccess = data != null } : null;
        }

        public static EfileXmlData Create( XElement data ) {
            // The element becomes the root of a new document.
            return data != null ? Create( new XDocument( data ) ) : null;
        }

        [DataMember]
        public Boolean IsSuccess { get; set; }

        [DataMember]
        public XDocument Data { get; set; }

        public override string ToString() => Data?.ToString();
    }
}

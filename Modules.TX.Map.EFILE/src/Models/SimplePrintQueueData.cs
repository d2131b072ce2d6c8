/*
 * Wraps the XML document produced from return data for the later e-file conversion step.
 */
using System.Xml.Linq;

namespace Modules.TX.Map.EFILE.Models
{
    public class SimplePrintQueueData {
        public static SimplePrintQueueData Create( XDocument data ) {
            // Null input gives null, and the XElement overload wraps the element in a new
            // document.
            return data != null ? new SimplePrintQueueData { Data = data } : null;
        }

        public static SimplePrintQueueData Create( XElement data ) {
            return data != null ? Create( new XDocument( data ) ) : null;
        }

        public XDocument Data { get; set; }

        /// <summary>
        /// Returns null when no document is held.
        /// </summary>
        public override string ToString() => Data?.ToString();
    }
}

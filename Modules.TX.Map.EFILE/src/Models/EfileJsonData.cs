/*
 * Holds e-file JSON as either raw text or a parsed token and produces the other form on demand.
 */
using Newtonsoft.Json.Linq;

namespace Modules.TX.Map.EFILE.Models
{
    public class EfileJsonData {
        JToken _Data;
        string _RawData;

        /// <summary>
        /// The private constructor forces creation through From, which sets exactly one of the two
        /// fields.
        /// </summary>
        private EfileJsonData() {
        }

        public static EfileJsonData From( string json ) => new EfileJsonData { _RawData = json };
        public static EfileJsonData From( JToken json ) => new EfileJsonData { _Data = json };
        /// <summary>
        /// The first access parses the text and caches the token; invalid JSON makes JToken.Parse
        /// throw here.
        /// </summary>
        public JToken Data => _Data ?? ( _Data = _RawData != null ? JToken.Parse( _RawData ) : _Data );
        /// <summary>
        /// Serializes the token once and caches the text.
        /// </summary>
        public string RawData => _RawData ?? ( _RawData = _Data != null ? _Data.ToString() : _RawData );
        public override string ToString() => RawData;
    }
}

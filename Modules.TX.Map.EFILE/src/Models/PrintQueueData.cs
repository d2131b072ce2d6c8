/*
 * Carries raw print queue bytes along with an optional reader for paragraph text.
 */
using Modules.TX.Map.EFILE.Infrastructure;

namespace Modules.TX.Map.EFILE.Models
{
    public class PrintQueueData {
        public static PrintQueueData Create( byte[] data ) {
            // Null bytes give null rather than an empty object.
            return data != null ? new PrintQueueData { Data = data } : null;
        }

        public byte[] Data { get; set; }

        /// <summary>
        /// Returns null until a reader has been set through SetParagraphReader.
        /// </summary>
        public string GetParagraphData( int paraSource, int paraIndex, int paraInstance ) => GetParagraphDataImpl?.GetParagraphData( paraSource, paraIndex, paraInstance );

        /// <summary>
        /// Returns the same instance so creation and reader setup can be chained.
        /// </summary>
        public PrintQueueData SetParagraphReader( IPrintQueueParagraphData getParagraphData ) {
            GetParagraphDataImpl = getParagraphData;
            return this;
        }

        IPrintQueueParagraphData GetParagraphDataImpl { get; set; }
    }
}

using System;

namespace BRINEMEX.Factory.Wigl
{
    /// <summary>Header for BRINEMEX binary/Wigl data file</summary>
    public struct FormWiglDBFileHdr_t
    {
        /// <summary>Persists type of the file</summary>
        public Int32 Signature;

        /// <summary>Artefact version which should be set to _CUFXVersion_</summary>
        public Int32 Version;

        /// <summary>Artefact version which should be set to _WIGL_Generation_</summary>
        public Int32 Generation;

        /// <summary>Year for the data</summary>
        public Int32 Year;

        /// <summary>Language key for the data</summary>
        public Int32 Language;

        /// <summary>Hint on the Decompress buffer size for the Index.</summary>
        public Int32 IndexCompressionHint;

        /// <summary>Hint on the Decompress buffer size for the Pages.</summary>
        public Int32 PageCompressionHint;

        /// <summary>
        /// Size of one index record, letting a reader step through CountIdx records starting at
        /// OffsetIdx.
        /// </summary>
        public Int32 ByteLengthOfOneIdx;
        public Int32 OffsetIdx;
        /// <summary>
        /// Stored and compressed byte lengths of the index block.
        /// </summary>
        public Int32 cbIdx;
        public Int32 cbIdxCompressed;

        /// <summary>Count of entries in the Idx array, possibly worth to reserve some items for future extensions...</summary>
        public Int32 CountIdx;
    }
}

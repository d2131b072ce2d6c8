/*
 * Reads a binary file made of a fixed header, a table of page index records and blocks of text.
 * The constructor marshals the header, seeks to the index offset and loads each record into a
 * dictionary keyed by page key, so later lookups never reread the table. Each page record holds a
 * QC offset and length and an R offset and length. The page methods seek to one of these offsets
 * and decode that many bytes as Windows-1252 text.
 */
namespace BRINEMEX.Factory.Wigl
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;

    public class UB1File : FileStream
    {
        private readonly IDictionary<string, FormWiglPageIndex_t> _Indexes = new Dictionary<string, FormWiglPageIndex_t>();

        public UB1File(string path)
            : base(path, FileMode.Open, FileAccess.Read)
        {
            // read header
            this.Header = this.ReadStructure<FormWiglDBFileHdr_t>();

            // read all index into memory
            // CountIdx records are read back to back starting at OffsetIdx, each
            // Marshal.SizeOf(FormWiglPageIndex_t) bytes long.
            this.Position = this.Header.OffsetIdx;

            for (var i = 0; i < this.Header.CountIdx; ++i)
            {
                var idx = this.ReadStructure<FormWiglPageIndex_t>();

                // The key keeps the PageKey characters up to the first control character, so a
                // NUL-padded array holding "ABC\0\0" becomes "ABC".
                var key = new string(idx.PageKey.TakeWhile(x => !char.IsControl(x)).ToArray());

                // cache it

                if (!_Indexes.ContainsKey(key))
                {
                    // When two records share a key, the first one read wins and later ones are
                    // skipped.
                    this._Indexes.Add(key, idx);
                }
            }
        }

        /// <summary>
        /// Maps each page key to its texts, prefixed "QC-" or "ROC-". A page whose two lengths are
        /// both zero has no group, and a page with both lengths set gets two values.
        /// </summary>
        public ILookup<string, string> GetAllPages()
        {
            var vBuffer = new List<KeyValuePair<string, string>>();
            foreach (var k in this._Indexes)
            {
                var pageID = k.Key;
                string q = null, r = null;

                if (k.Value.cbLenQ > 0)
                {
                    this.Seek(k.Value.OffsetQ, SeekOrigin.Begin);
                    q = this.ReadString(k.Value.cbLenQ);
                    vBuffer.Add(new KeyValuePair<string, string>(pageID, "QC-" + q));
                }

                if (k.Value.cbLenR > 0)
                {
                    // just in order to improve performace
                    if (k.Value.OffsetR != k.Value.OffsetQ)
                    {
                        this.Seek(k.Value.OffsetR, SeekOrigin.Begin);
                        r = this.ReadString(k.Value.cbLenR);
                    }
                    else
                    {
                        // Equal offsets mean the R text is the same bytes, so the QC string is
                        // reused; if cbLenQ was zero, q is still null here and the value is just
                        // "ROC-".
                        r = q;
                    }
                    vBuffer.Add(new KeyValuePair<string, string>(pageID, "ROC-" + r));
                }
            }

            return vBuffer.ToLookup(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Lazy: each page is read only when the caller enumerates it, and pages with zero length
        /// on the chosen side are skipped.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> GetAllPages(bool qc)
        {
            foreach (var k in this._Indexes)
            {
                var offset = qc ? k.Value.OffsetQ : k.Value.OffsetR;
                var len = qc ? k.Value.cbLenQ : k.Value.cbLenR;
                if (len > 0)
                {
                    this.Seek(offset, SeekOrigin.Begin);

                    yield return new KeyValuePair<string, string>(k.Key, this.ReadString(len));
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown page; a known page with zero length on the chosen side gives
        /// an empty string.
        /// </summary>
        public string GetPageWigl(string pageID, bool qc)
        {
            string strWigl = null;

            FormWiglPageIndex_t idx;
            if (this._Indexes.TryGetValue(pageID, out idx))
            {
                int offset = qc ? idx.OffsetQ : idx.OffsetR;

                this.Seek(offset, SeekOrigin.Begin);

                strWigl = this.ReadString(qc ? idx.cbLenQ : idx.cbLenR);
            }

            return strWigl;
        }

        /// <summary>
        /// True only when the page exists and its QC and R offsets differ; an unknown page gives
        /// false.
        /// </summary>
        public bool QuebecVaries(string pageID)
        {
            var ret = true;
            FormWiglPageIndex_t idx;

            if (this._Indexes.TryGetValue(pageID, out idx))
            {
                if (idx.OffsetQ == idx.OffsetR)
                {
                    ret = false;
                }
            }
            else
            {
                return false;
            }

            return ret;
        }

        protected FormWiglDBFileHdr_t Header { get; private set; }

        /// <summary>
        /// Reads the marshalled size of the struct from the current position, so the struct layout
        /// must match the bytes in the file.
        /// </summary>
        internal TStruct ReadStructure<TStruct>()
        {
            var numBytes = Marshal.SizeOf(typeof(TStruct));
            return MarshalTheBytes<TStruct>(this.ReadBytes(numBytes));
        }

        internal byte[] ReadBytes(int numBytes)
        {
            var offs = 0;
            var bytes = new byte[numBytes];

            // Loops because one Read may return fewer bytes than asked; at end of file it stops
            // and leaves the rest of the buffer as zeros.
            while (offs < numBytes)
            {
                // only reads once is wrong.
                var read = this.Read(bytes, offs, numBytes - offs);
                if (read <= 0)
                {
                    break;
                }

                offs += read;
            }

            return bytes;
        }

        internal string ReadString(int numBytes)
        {
            // Code page 1252 maps each byte to one char, so numBytes is also the length of the
            // string.
            return Encoding.GetEncoding(1252).GetString(this.ReadBytes(numBytes));
        }

        internal static TStruct MarshalTheBytes<TStruct>(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException();
            }

            // Pinning keeps the array from moving while PtrToStructure copies from its address.
            var gch = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            var val = (TStruct)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(TStruct));
            gch.Free();

            return val;
        }
    }
}

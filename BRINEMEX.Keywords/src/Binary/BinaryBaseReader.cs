/*
 * Builds an in-memory tree of tax data items from a stream of binary keyword records. A reader
 * wraps an IBinaryRecordReader and walks the records in order. Group and sub-group headers go to
 * BinaryGroupData and BinarySubGroupData, and keyword records go to BinaryKeywordData. Reading
 * stops at a sentinel or at a record it does not take. Each collected child gets an Instance one
 * above the highest so far, and a sub-group is tied to the last keyword read before it. The static
 * factories choose the record reader: a text-based BinaryRecordReader, a given reader, or a
 * CFRecordReader over a BinaryReader.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.Binary
{
    [System.Diagnostics.DebuggerDisplay("{_DebuggerDisplay,nq}")]
    public class BinaryBaseReader : IInstantiableTaxDataItem, ITaxDataReader
    {
        /// <summary>
        /// Instance given to the root item by the Read factories; ReadCF does not set it, so its
        /// root Instance stays null.
        /// </summary>
        private const short _DefaultDataInstance = 1;
        private readonly IList<ITaxDataItem> _Children = new List<ITaxDataItem>();

        protected BinaryBaseReader(IBinaryRecordReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException();

            // The same record reader is handed to the nested group, sub-group and keyword reads,
            // so they see the header record as Reader.Current.
            Reader = reader;
        }

        protected BinaryBaseReader(IKeywordDictionary dictionary, TextReader reader)
            : this(new BinaryRecordReader(dictionary, reader))
        { }

        // Factory: Read by Dictionary, TextReader
        public static ITaxDataItem Read(IKeywordDictionary dictionary, TextReader reader)
            => new BinaryBaseReader(dictionary, reader) { Instance = _DefaultDataInstance }.Read();

        /// <summary>
        /// Lazy: no record is read until enumeration starts, and the CFRecordReader is disposed
        /// when the loop ends or the enumerator is disposed early.
        /// </summary>
        public static IEnumerable<IBinaryRecord> GetRecords(IKeywordDictionary dictionary, BinaryReader reader)
        {
            using (var recordReader = new CFRecordReader(dictionary, reader))
            {
                while (recordReader.MoveToNextRecord())
                {
                    yield return recordReader.Current;
                }
            }
        }


        // Factory: Read by IBinaryRecordReader
        public static ITaxDataItem Read(IBinaryRecordReader reader)
        {
            ITaxDataItem data = null;

            if (reader != null)
                data = new BinaryBaseReader(reader) { Instance = _DefaultDataInstance }.Read();

            // A null reader yields EmptyTaxDataItem.Empty rather than null or an exception.
            return data ?? EmptyTaxDataItem.Empty;
        }

        // Factory: CF Read by Dictionary, BinaryReader
        // ATTENTION *******************************************************************************
        // Make sure we are destroying the CFRecordReader after reading the document and NOT the reader instance here
        // ATTENTION *******************************************************************************
        public static ITaxDataItem ReadCF(IKeywordDictionary dictionary, BinaryReader reader)
        {
            ITaxDataItem data = EmptyTaxDataItem.Empty;

            // CF-Dateien !!!
            using (var cfReader = new CFRecordReader(dictionary, reader))
            {
                data = new BinaryBaseReader(cfReader).Read();
            }

            return data;
        }


        /// <summary>
        /// Provide access to the underlying record reader instance
        /// </summary>
        protected IBinaryRecordReader Reader { get; private set; }


        public virtual char Type => 'X';

        public int? Instance { get; set; }

        public IEnumerable<ITaxDataItem> Children => _Children;

        protected void AddItem(ITaxDataItem item)
        {
            if (item != null)
            {
                if (item is IInstantiableTaxDataItem instantiableItem)
                {
                    // The instance property of the items is used to build data hierarchies
                    // from specific group data instances. We need to provide a valid instance
                    // value for the items. 
                    var nextItemInstance = _Children.Select(x => x.Instance).Max();
                    // Max over nullable values skips nulls, so children with Instances 1, 2 and
                    // null give 2 and the new item gets 3; with no children Max returns null and
                    // the item gets 1.
                    instantiableItem.Instance = nextItemInstance == null ? 1 : (nextItemInstance + 1);
                }

                if (item.Type == 'S')
                {
                    if (item is BinarySubGroupData subGroup)
                    {
                        // Only a missing BranchKeyword is filled in, and it stays null when no
                        // keyword child precedes the sub-group.
                        if (subGroup.BranchKeyword == null)
                        {
                            // The lastest KWD record allways represents the BranchKeyword
                            subGroup.BranchKeyword = _Children.OfType<IKeywordData>().LastOrDefault();
                        }
                    }
                }

                _Children.Add(item);
            }
        }

        public virtual ITaxDataItem Read()
        {
            while (Reader.MoveToNextRecord())
            {
                // Each case works on the record just moved to, and the nested Read calls continue
                // on the same reader.
                switch (Reader.Current.ID)
                {
                    case ReservedKeywordID.GROUP_HEADER:
                        AddItem(BinaryGroupData.Read(Reader));
                        break;

                    case ReservedKeywordID.SUB_GROUP_HEADER:
                        AddItem(BinarySubGroupData.Read(Reader));
                        break;

                    // A sentinel ends reading at this level and returns the items gathered so far;
                    // the sentinel record itself is not added.
                    case ReservedKeywordID.GROUP_SENTINEL:
                    case ReservedKeywordID.SUB_GROUP_SENTINEL:
                        return this;

                    case 9990:
                        // The composite read happens only when Peek reports a following record;
                        // otherwise this record is skipped.
                        if (Reader.Peek() != null)
                            AddItem(BinaryGroupData.ReadComposite(Reader));
                        break;

                    default:
                        // An ID that is not a valid keyword ID, or that is an AltJ ID, stops
                        // reading here and returns what has been collected.
                        if (!BinaryKeywordData.IsValidKeywordID(Reader.Current.ID))
                            return this;

                        if (BinaryAltJData.IsAltJ(Reader.Current.ID))
                            return this;

                        AddItem(BinaryKeywordData.Read(Reader));
                        break;
                }
            }

            // Running out of records also returns this reader as the resulting item.
            return this;
        }

        protected virtual string _DebuggerDisplay => string.Format("I{0}, Count = {1}", Instance, Children.Count());
        public long? pkID => null;
        public bool? IsRemoved => null;
    }
}

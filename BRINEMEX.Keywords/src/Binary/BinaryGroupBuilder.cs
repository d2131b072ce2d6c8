/*
 * Turns keyword values into the flat record sequence for one group. The constructor (or
 * StartGroup) seeds a header builder with the dictionary's header keyword ID for the group. Each
 * AddKeyword call then either fills that header or appends a finished child record. Build emits a
 * group header record, the header keyword, the children and a group sentinel. Build is an
 * iterator, so the output reflects the builder's state when it is enumerated, not when Build is
 * called.
 */
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.Binary
{
    public class BinaryGroupBuilder
    {
        /// <summary>
        /// Finished child records, kept in the order they were accepted and emitted between the
        /// header keyword and the sentinel.
        /// </summary>
        private readonly List<IBinaryRecord> _keywords = new List<IBinaryRecord>();

        public BinaryGroupBuilder(int id, IKeywordDictionary dictionary, ITaxDataFieldFormatter formatter = null)
        {
            GroupID = id;
            _KeywordDictionary = dictionary;
            _Formatter = formatter;

            // If the group or its header definition is missing, the header builder gets keyword ID
            // 0. AddKeyword(0, ...) then matches it and is routed to SetGroupHeader.
            GroupHeader = new BinaryRecordBuilder(dictionary.GetGroup(id)?.GroupHeader?.KeywordID ?? 0, dictionary, formatter);
        }


        public static BinaryGroupBuilder StartGroup(int id, IKeywordDictionary dictionary, ITaxDataFieldFormatter formatter = null)
        {
            return new BinaryGroupBuilder(id, dictionary, formatter);
        }


        private IKeywordDictionary _KeywordDictionary { get; set; }
        private ITaxDataFieldFormatter _Formatter { get; set; }

        public int GroupID { get; set; }
        protected BinaryRecordBuilder GroupHeader { get; private set; }
        

        /// <summary>
        /// The id argument is not used. The header builder keeps the ID it was given in the
        /// constructor, and values go to slots 1, 2 and 0 (other text) in that order.
        /// </summary>
        public BinaryGroupBuilder SetGroupHeader(int id, object field1, object field2 = null, string other = null, string note = null)
        {
            GroupHeader.SetValue(1, field1);
            GroupHeader.SetValue(2, field2);
            GroupHeader.SetValue(0, other);
            GroupHeader.SetNote(note);
            return this;
        }

        public BinaryGroupBuilder AddKeyword(int id, object field1, object field2 = null, string other = null, string note = null)
        {
            // A keyword with the header's ID fills the header instead of becoming a child. Its
            // other and note arguments are dropped here.
            if (id == GroupHeader.KeywordID)
            {
                SetGroupHeader(id, field1, field2, null, null);
            }
            else if (id > 0 &&
                id != BinaryHelper.TypeToBinaryHeader('G') && id != BinaryHelper.TypeToBinarySentinel('G') &&
                (_KeywordDictionary == null || _KeywordDictionary.GetKeyword(id)?.Group?.GroupID == GroupID))
            {
                // Only reached for positive IDs that are not the group header or sentinel, and,
                // when a dictionary is present, only for keywords whose dictionary group is this
                // group. Anything else is silently ignored.
                var builder = new BinaryRecordBuilder(id, _KeywordDictionary, _Formatter);
                builder.SetValue(1, field1);
                builder.SetValue(2, field2);
                builder.SetValue(0, other);
                builder.SetNote(note);
                _keywords.Add(builder.Build());
            }
            return this;
        }


        /// <summary>
        /// The order is fixed: group header record, header keyword, children in add order, then the
        /// sentinel. The header builder's Build runs only when the sequence is enumerated.
        /// </summary>
        public IEnumerable<IBinaryRecord> Build()
        {
            yield return BinaryRecordFactory.CreateGroupHeaderKeyword(GroupID);
            yield return GroupHeader.Build();
            foreach (var item in _keywords)
            {
                yield return item;
            }
            yield return BinaryRecordFactory.CreateGroupSentinel();
        }

        /// <summary>
        /// Returns nothing when no child keyword was accepted, even if the header was set. A group
        /// with only header values produces no records at all.
        /// </summary>
        public IEnumerable<IBinaryRecord> BuildIfChildren()
        {
            if (!_keywords.Any())
            {
                return Enumerable.Empty<IBinaryRecord>();
            }

            return Build();
        }
    }
}

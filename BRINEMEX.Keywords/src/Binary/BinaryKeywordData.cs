/*
 * Turns the reader's current record into keyword data, then absorbs the alternate-jurisdiction
 * records that directly follow it as child items. The constructor copies the ID and fields from
 * Reader.Current. Read then walks forward and stops at the first record that is not AltJ, without
 * consuming it.
 */
#region Using Directives

using System;
using System.Diagnostics;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Keywords;

#endregion

namespace BRINEMEX.Keywords.Binary
{
         [DebuggerDisplay("{_DebuggerDisplay,nq}")]
        internal class BinaryKeywordData : BinaryBaseReader, IKeywordData
        {
                public override char Type { get; } = 'K';

                internal BinaryKeywordData(IBinaryRecordReader reader) : base(reader)
                {
                        // A keyword item needs a current record, so constructing one before the
                        // reader has been positioned fails here.
                        if (Reader.Current == null) { throw new InvalidOperationException(); }
                        KeywordID = Reader.Current.ID;
                        Field1 = Reader.Current.Field1;
                        Field2 = Reader.Current.Field2;
                        OtherText = Reader.Current.OtherText;
                }

                internal static bool IsValidKeywordID(int keywordID) { return keywordID > 0; }

                internal static ITaxDataItem Read(IBinaryRecordReader reader) { return new BinaryKeywordData(reader).Read(); }

                public int KeywordID { get; private set; }

                public string Field1 { get; private set; }

                public string Field2 { get; private set; }

                public string OtherText { get; private set; }

                public override ITaxDataItem Read()
                {
                        if (Reader != null)
                        {
                                // Peek looks ahead without moving, so a following non-AltJ record
                                // stays in place for the next reader. The reader advances only
                                // when the peeked record qualifies, and BinaryAltJData.Read then
                                // reads from that new position.
                                for (IBinaryRecord record = Reader.Peek(); record != null && BinaryAltJData.IsAltJ(record.ID) && Reader.MoveToNextRecord(); record = Reader.Peek())
                                {
                                        AddItem(BinaryAltJData.Read(Reader));
                                }
                        }
                        return this;
                }

                protected override string _DebuggerDisplay => string.Concat($"K{KeywordID}, '{Field1}', '{Field2}', '{OtherText}", $", {base._DebuggerDisplay}");
        }
}

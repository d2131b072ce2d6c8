/*
 * Assembles the records for one sub-group together with the branch keyword that precedes it.
 * SetBranch stores the branch values as text, and AddKeyword keeps only keywords with some
 * non-empty field. Build emits the branch record first, then a framed sub-group only when at least
 * one keyword was kept. Keywords are not checked against any dictionary here.
 */
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.Binary
{
    public class BinarySubGroupBuilder
    {
        private readonly List<IBinaryRecord> _keywords = new List<IBinaryRecord>();

        public BinarySubGroupBuilder(int id, ITaxDataFieldFormatter formatter = null)
        {
            GroupID = id;
            FieldFormatter = formatter;
        }


        public static BinarySubGroupBuilder StartSubGroup(int id, ITaxDataFieldFormatter formatter = null)
        {
            return new BinarySubGroupBuilder(id, formatter);
        }


        private ITaxDataFieldFormatter FieldFormatter { get; set; }

        public int GroupID { get; set; }
        public int BranchKeywordID { get; set; }
        public string BranchField1 { get; set; }
        public string BranchField2 { get; set; }


        public BinarySubGroupBuilder SetBranch(int id, object field1, object field2 = null)
        {
            BranchKeywordID = id;
            BranchField1 = field1.ConvertToString();
            BranchField2 = field2.ConvertToString();
            return this;
        }

        public BinarySubGroupBuilder AddKeyword(int id, object field1, object field2 = null, string other = null, string note = null)
        {
            // A null field1 rejects the keyword even when field2 has a value. After conversion, at
            // least one of the two fields must be non-empty.
            if (id > 0 &&
                id != BinaryHelper.TypeToBinaryHeader('S') && id != BinaryHelper.TypeToBinarySentinel('S') &&
                field1 != null)
            {
                var field1Value = field1.ConvertToString();
                var field2Value = field2.ConvertToString();

                if (!string.IsNullOrEmpty(field1Value) || !string.IsNullOrEmpty(field2Value))
                {
                    _keywords.Add(BinaryRecordFactory.BuildRecord(id, field1Value, field2Value, other, note));
                }
            }
            return this;
        }


        /// <summary>
        /// The branch record is always emitted, even if SetBranch was never called, in which case
        /// its ID is 0 and its fields are null. The header, children and sentinel are emitted only
        /// when keywords exist.
        /// </summary>
        public IEnumerable<IBinaryRecord> Build()
        {
            //Build the branch
            yield return BinaryRecordFactory.BuildRecord(BranchKeywordID, BranchField1, BranchField2, null, null);

            if (_keywords.Any())
            {
                yield return BinaryRecordFactory.CreateSubGroupHeaderKeyword(GroupID);

                foreach (var item in _keywords)
                {
                    yield return item;
                }

                yield return BinaryRecordFactory.CreateSubGroupSentienl();
            }
        }
    }
}

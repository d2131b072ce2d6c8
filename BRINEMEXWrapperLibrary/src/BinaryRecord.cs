/*
 * Holds one flat keyword record: an ID, up to two formatted field strings, a free-text value and a
 * note, with a debugger summary built from them. Instances are filled by the builder and by the
 * factory's static helpers.
 */
using System.Diagnostics;
using System.Text;

using BRINEMEX.Keywords.Binary;

namespace BRINEMEXWrapperLibrary
{
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    internal class BinaryRecord : IBinaryRecord
    {
        public string Field1 { get; set; }

        public string Field2 { get; set; }

        public int ID { get; set; }

        public string Note { get; set; }

        public string OtherText { get; set; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DebuggerDisplay
        {
            get
            {
                // The summary order is ID, field 1, field 2, then the other text; for example, ID
                // 5 with only Field2 "7" shows "5 0 7". The other text appears only when a first
                // field is shown.
                var builder = new StringBuilder();
                builder.Append(this.ID);
                var field1 = this.Field1;
                var field2 = this.Field2;
                if (field2 != null && field1 == null)
                {
                    // This prevents a single zero from suddenly appearing in some from of an (xy)
                    // two valued keyword.
                    field1 = "0";
                }
                if (field1 != null)
                {
                    builder.AppendFormat(" {0}", field1);
                }
                if (field2 != null)
                {
                    builder.AppendFormat(" {0}", field2);
                }
                if (field1 != null && this.OtherText != null)
                {
                    builder.AppendFormat("ñ  {0}", this.OtherText);
                }

                return builder.ToString();
            }
        }
    }
}

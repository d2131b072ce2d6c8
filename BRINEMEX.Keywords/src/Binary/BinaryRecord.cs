/*
 * Holds one record's keyword ID, two field strings, the other text and a note, all fixed at
 * construction and exposed read-only.
 */
#region Using Directives

using System;
using System.Diagnostics;

#endregion

namespace BRINEMEX.Keywords.Binary
{
        [DebuggerDisplay("{_DebuggerDisplay,nq}")]
        internal class BinaryRecord : IBinaryRecord
        {
                public BinaryRecord(int id, string field1, string field2, string otherText, string note = null)
                {
                        // Only negative IDs are rejected, with the ID itself as the message; zero
                        // passes, and so do null or empty fields.
                        if (id < 0) { throw new ArgumentException($"{id}"); }
                        ID = id;
                        Field1 = field1;
                        Field2 = field2;
                        OtherText = otherText;
                        Note = note;
                }

                public int ID { get; private set; }

                public string Field1 { get; private set; }

                public string Field2 { get; private set; }

                public string OtherText { get; private set; }

                public string Note { get; private set; }

                private string _DebuggerDisplay => $"{ID} '{Field1}' '{Field2}' '{OtherText}'";
        }
}

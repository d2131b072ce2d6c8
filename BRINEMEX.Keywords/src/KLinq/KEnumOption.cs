/*
 * Wraps one raw enum item as an option definition. The constructor rejects a zero handle and
 * stores the handle as a ushort Value. Display text comes from the optional textFinder callback,
 * and Text stays null when no callback is given.
 */
using System;
using System.Diagnostics;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords.KLinq.Internals;

namespace BRINEMEX.Keywords.KLinq
{
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    internal class KEnumOption : KDictionaryItem, IEnumOptionDefinition
    {

        internal KEnumOption(KDictionary dictionary, enumItemStruct_raw raw,
            Func<enumItemStruct_raw, string> textFinder)
            : base(dictionary)
        {
            if (raw.Handle == 0)
            {
                throw new ArgumentException();
            }

            Value = (ushort)raw.Handle;
            // Passing a null textFinder is allowed and leaves Text null.
            Text = textFinder != null ? textFinder(raw) : null;
        }

        public ushort Value { get; private set; }

        public string Text { get; private set; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DebuggerDisplay
        {
            get
            {
                // The debugger shows, for example, 5 'Yes', or 5 '' when Text is null.
                return string.Format("{0} '{1}'", Value, Text);
            }
        }

    }
}

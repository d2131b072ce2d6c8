/*
 * Option with no contract attributes. Contents nests child options, so options form a tree.
 */
namespace BRINEMEX.Portable.Layout
{
    using System.Collections.Generic;

    public class xOption
    {
        public uint? Value { get; set; }

        public string Text { get; set; }

        public List<xOption> Contents { get; set; }
    }
}

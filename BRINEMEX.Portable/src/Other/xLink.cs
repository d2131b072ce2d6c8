using System.Collections.Generic;

namespace BRINEMEX.Portable.Other
{
    /// <summary>
    /// Plain copy of a link item with its child links.
    /// </summary>
    public class xLink
    {
        public string ID { get; set; }

        public int Number { get; set; }

        public string Label { get; set; }

        public string Description { get; set; }

        public string Tooltip { get; set; }

        public List<xLink> Items { get; set; }

        public bool IsVisible { get; set; }

        public bool IsEnabled { get; set; }
    }
}

/*
 * Holds an item with a fixed ID and number, an editable label, description and tooltip, visibility
 * and enabled flags, and a growing list of child items of the same interface.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure.Objects
{
    public class LinkItem : ILinkItem
    {
        private readonly String id;
        private readonly Int32 number;
        private String label;
        private String description;
        private String tooltip;
        private readonly List<ILinkItem> links;

        /// <summary>
        /// Protected so subclasses can change them directly; both start as true.
        /// </summary>
        protected Boolean isVisible = true;
        protected Boolean isEnabled = true;

        public LinkItem(String id, Int32 number, String label, String description, String tooltip)
        {
            this.id = id;
            this.number = number;
            this.label = label;
            this.description = description;
            this.tooltip = tooltip;
            links = new List<ILinkItem>();
        }

        public String ID { get { return id; } }

        public Int32 Number { get { return number; } }

        public String Label { get { return label; } set { label = value; } }

        public String Description { get { return description; } set { description = value; } }

        public String Tooltip { get { return tooltip; } set { tooltip = value; } }

        /// <summary>
        /// Exposes the internal list itself, so items added later appear in sequences obtained
        /// earlier, and adding during enumeration throws InvalidOperationException.
        /// </summary>
        public IEnumerable<ILinkItem> Items => links;

        public Boolean IsVisible { get { return isVisible; } set { isVisible = value; } }

        public Boolean IsEnabled { get { return isEnabled; } set { isEnabled = value; } }

        /// <summary>
        /// There is no null or duplicate check, so the same item can be added more than once.
        /// </summary>
        public void AddItem(ILinkItem item)
        {
            links.Add(item);
        }
    }
}

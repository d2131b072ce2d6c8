/*
 * Immutable holder for one help entry: the constructor captures the id, link, types, title and
 * description strings, and the read-only properties return them unchanged, with no validation.
 */
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
    class HelpObject : IHelpObject
    {
        private readonly string id;
        private readonly string link;
        private readonly string types;
        private readonly string title;
        private readonly string description;

        /// <summary>
        /// Values are stored as given, so a null argument comes back as null from its property.
        /// </summary>
        public HelpObject(string id, string link, string types, string title, string description)
        {
            this.id = id;
            this.link = link;
            this.types = types;
            this.title = title;
            this.description = description;
        }

        public string ID => id;

        public string Link => link;

        public string Types => types;

        public string Title => title;

        public string Description => description;
    }
}

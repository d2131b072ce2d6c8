/*
 * Help entry whose id, link and types are fixed at construction, while title and description are
 * per-language maps that start empty and are filled through the exposed dictionaries after
 * construction.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Objects
{
    class HelpStored : IHelpStored
    {
        private readonly string id;
        private readonly string link;
        private readonly string types;
        /// <summary>
        /// Created empty here; Title returns this same instance as IDictionary, so entries added
        /// through the property land in this field and stay visible to every later reader.
        /// </summary>
        private readonly Dictionary<LanguageEnum, string> title = new Dictionary<LanguageEnum, string>();
        private readonly Dictionary<LanguageEnum, string> description = new Dictionary<LanguageEnum, string>();

        public HelpStored(string id, string link, string types)
        {
            this.id = id;
            this.link = link;
            this.types = types;
        }

        public string ID { get { return this.id; } }

        public string Link { get { return this.link; } }

        public string Types { get { return this.types; } }

        public IDictionary<LanguageEnum, string> Title { get { return this.title; } }

        public IDictionary<LanguageEnum, string> Description { get { return this.description; } }
    }
}

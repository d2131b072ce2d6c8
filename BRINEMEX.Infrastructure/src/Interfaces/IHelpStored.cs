using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// Help stored.
    /// </summary>
    public interface IHelpStored {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The get identifier.</value>
        string ID { get; }

        /// <summary>
        /// Gets the link.
        /// </summary>
        /// <value>The link.</value>
        string Link { get; }

        /// <summary>
        /// Gets the types.
        /// </summary>
        /// <value>The types.</value>
        string Types { get; }

        /// <summary>
        /// Gets the language types.
        /// </summary>
        /// <value>The language types.</value>
        IDictionary<LanguageEnum, string> Title { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        IDictionary<LanguageEnum, string> Description { get; }
    }
}

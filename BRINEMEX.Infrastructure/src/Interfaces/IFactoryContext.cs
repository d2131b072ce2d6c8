using System.Collections.Generic;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {

    /// <summary>
    /// This object is used to help build the form / structure collection.
    /// </summary>
    /// <remarks>
    /// Some of the commands encountered in the VR file specify whether
    /// a field is a top-to-bottom file format for example
    /// </remarks>
    public interface IFactoryContext {
        /// <summary>
        /// Assigned the structure is created (its a statemachine)
        /// </summary>
        /// <value>The structure.</value>
        IStructureLive Structure { get; set; }

        /// <summary>
        /// Gets the keyword index loaded from the project file
        /// </summary>
        /// <value>The keywords.</value>
        IGlobalKeywordDictionary VR { get; }

        /// <summary>
        /// Resources are looked up by string key during the build.
        /// </summary>
        IDictionary<string, IResourceItem> Resources { get; }

        /// <summary>
        /// Settable, since entries such as enum text are added per language while the structure is
        /// built.
        /// </summary>
        LanguageEnum Language { get; set; }

        /// <summary>
        /// The group currently open, set by OpenGroup and cleared by CloseGroup; calls are expected
        /// to nest in matching pairs.
        /// </summary>
        IStructureItem CurrentGroup { get; }

        /// <summary>
        /// Opens the group.
        /// </summary>
        /// <param name="id">Identifier.</param>
        void OpenGroup(Identifier id);

        /// <summary>
        /// Closes the group.
        /// </summary>
        /// <param name="id">Identifier.</param>
        void CloseGroup(Identifier id);

        /// <summary>
        /// Gets the current object ID.
        /// </summary>
        /// <value>The current identifier.</value>
        Identifier Current { get; }

        /// <summary>
        /// Gets or sets the name of the page.
        /// </summary>
        /// <value>The name of the page.</value>
        string PageName { get; set; }

        /// <summary>
        /// Enums the collections.
        /// </summary>
        /// <value>The enum collections.</value>
        IDictionary<int, Dictionary<ushort, Dictionary<LanguageEnum, string>>> EnumCollections { get; }

        /// <summary>
        /// Adds to an enumeration
        /// </summary>
        /// <param name="keywordID">Keyword I.</param>
        /// <param name="value">Value.</param>
        /// <param name="text">Text.</param>
        /// <param name="lang">Lang.</param>
        void AddEnum(int keywordID, ushort value, string text, LanguageEnum lang);
    }
}

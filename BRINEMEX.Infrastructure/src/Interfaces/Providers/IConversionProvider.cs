using System.Collections.Generic;
using System.Reflection;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface IConversionProvider
    {
        /// <summary>
        /// Given an unambiguous string this function will return the ID of the associated system keyword
        /// </summary>
        string SearchHelp(string stringToFind);

        /// <summary>
        /// Imports a collection of tax attributes from an OFX file's text.
        /// </summary>
        /// <param name="request">Used to identify opening a file by the supplied name. If not successful it will
        /// fall back to the current opened file.</param>
        /// <param name="sourceName">The OFX text will be taken either from the "InputText" or from the file named
        /// in the XML meta-content {Filename[.OFX]}</param>
        /// <param name="text">Declared but not necessarily required.</param>
        /// <returns>Returns an array of StructureData which can be derialized into an actual file instance by serializing
        /// to XML and then deserializing to a FilingData instance. If failed will return an empty array.</returns>
        [System.Obsolete("Replaced by ImportPartialData")]
        IEnumerable<IStructureData> ImportPartialDataFromText(IDataRequest request, string sourceName, string text);

        /// <summary>
        /// Called to import external data to an external file.
        /// </summary>
        /// <param name="request">Used to identify the source file.</param>
        /// <param name="content">Used to provide a SourceID to importers and a content representation depending on the importer.</param>
        /// <param name="parameters">Optional - Used to specify options for the import.</param>
        IEnumerable<IStructureData> ImportPartialData(IDataRequest request, string sourceName, string content, IEnumerable<IGlobalValue> parameters);
    }
}

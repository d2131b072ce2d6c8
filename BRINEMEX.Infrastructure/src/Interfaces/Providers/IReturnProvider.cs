using System.Collections.Generic;
using System.Reflection;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Enums.Shared;
using BRINEMEX.Infrastructure.Interfaces.Modules;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface IReturnProvider
    {
        /// <summary>
        /// Renders (populates) the tax forms
        /// </summary>
        /// <param name="request">Used to identify opening a file by the supplied name. If not successful it will
        /// fall back to the current opened file.</param>
        /// <param name="data">Additional data to be passed to the form builder. If the DataFile element is not null it will override
        /// any changes made in currently opened file.</param>
        /// <param name="options">Indicates which options to be used while rendering the print version</param>
        /// <returns>Returns the tax form data</returns>
        ITaxReturn RenderReturn(IDataRequest request, IReturnData data, IEnumerable<ReturnOptions> options);

        /// <summary>
        /// Populates the EzFile and renders a PDF
        /// </summary>
        /// <param name="request">Used to identify opening a file by the supplied name. If not successful it will
        /// fall back to the current opened file.</param>
        /// <param name="data">Additional data to be passed to the form builder. If the DataFile element is not null it will override
        /// any changes made in currently opened file.</param>
        /// <param name="options">Indicates which options to be used while rendering the PDF</param>
        /// <param name="filter">Optional subset of page ID=[1..ushort.MaxValue] build the PDF document from (RenderReturn form ID's)</param>
        /// <returns>Returns the rendered PDF file as a byte array, null if none rendered</returns>
        byte[] RenderPDF(IDataRequest request, IReturnData data, IEnumerable<ReturnOptions> options, IEnumerable<int> filter);

        /// <summary>
        /// Populates the EzFile and renders the requested EFile buffer
        /// </summary>
        /// <param name="request">Used to identify opening a file by the supplied name. If not successful it will
        /// fall back to the current opened file.</param>
        /// <param name="data">Additional data to be passed to the form builder. If the DataFile element is not null it will override
        /// any changes made in currently opened file.</param>
        /// <param name="efileBuffer">Specifies the buffer type to expand</param>
        /// <param name="options">Indicates which options to be used while rendering the EFile buffer</param>
        string ExpandBuffer(IDataRequest request, IReturnData data, BufferType efileBuffer, IEnumerable<ReturnOptions> options);
    }
}

/*
 * Declares two interfaces with the same method, which returns paragraph text for a source, index
 * and instance; one class can satisfy both with a single method.
 */
using BRINEMEXWrapperLibrary.Extensions;
using BRINEMEXWrapperLibrary.PInvoke;
using BRINEMEX.Portable.Data;
using BRINEMEX.Portable.Common;
using BRINEMEX.Infrastructure;

namespace BRINEMEXWrapperLibrary.Infrastructure
{
    public interface IPrintQueueParagraphData
    {
        string GetParagraphData(int iParaSource, int iParaIndex, int iParaInstance);
    }

    public interface IPrintQueueParagraphDataImpl
    {
        string GetParagraphData(int iParaSource, int iParaIndex, int iParaInstance);
    }
}

/*
 * Supplies paragraph text chosen by source, index and instance.
 */
namespace Modules.TX.Map.EFILE.Infrastructure;

public interface IPrintQueueParagraphData
{
    string GetParagraphData(int iParaSource, int iParaIndex, int iParaInstance);
}

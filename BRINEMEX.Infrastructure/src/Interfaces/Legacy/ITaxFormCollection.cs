/*
 * Looks up a tax form's display name by form id and language.
 */
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces.Legacy
{
    public interface ITaxFormCollection
    {
        string GetFormName(string formId, LanguageEnum lang);
    }
}

/*
 * Maps one resource key to its text in each language, keyed by LanguageEnum.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IResourceVariable
    {
        string Key { get; }
        IDictionary<LanguageEnum, string> Localized { get; }
    }
}

using System;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;

namespace Modules.WinContext
{
    /// <summary>
    /// Who uses the desktop context. It has no sign-in: the one local user has no user id, and the
    /// language is the configured one.
    /// </summary>
    public static class Authentication
    {
        public static Guid? UserID => null;

        public static LanguageEnum Language => ConfigValues.Instance.Language;
    }
}

/*
 * Reads and writes a user's settings as global values; the params filter lets GetSettings be
 * called with zero or more filter strings.
 */
using System;
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface ISettingsProvider
    {
        IEnumerable<IGlobalValue> GetSettings(Guid userID, params string[] filter);
        bool WriteSettings(Guid userID, IEnumerable<IGlobalValue> settings);
    }
}

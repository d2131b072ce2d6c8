/*
 * Describes one calculation result: the return data and diagnostics it produced, plus the
 * timestamp and version string attached to it.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces.Modules;

namespace BRINEMEX.Infrastructure.Interfaces.Calc
{
    public interface ICalcData
    {
        IEnumerable<IReturnData> GetReturnData { get; }
        IEnumerable<IDiagnostic> GetDiags { get; }
        DateTime Timestamp { get; }
        string Version { get; }
    }
}

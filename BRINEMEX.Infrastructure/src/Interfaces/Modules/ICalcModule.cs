/*
 * Calculation module for one tax type and year that runs a calculation over globals and plans and
 * returns ICalcData.
 */
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Calc;

namespace BRINEMEX.Infrastructure.Interfaces.Modules
{
    public interface ICalcModule
    {
        TaxTypeEnum Type { get; }
        short Year { get; }
        ICalcData RunCalc(IEnumerable<IGlobalValue> globals, IEnumerable<IPlanData> plans);
    }
}

/*
 * Factory that turns calculation data, plus optional IDDMData, into an IResultHelper.
 */
using BRINEMEX.Infrastructure.Interfaces.Calc;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IResultManager
    {
        IResultHelper Create(ICalcData calc, IDDMData ddm = null);
    }
}

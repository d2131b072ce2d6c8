using System.Collections.Generic;
using System.Reflection;
using BRINEMEX.Infrastructure.Interfaces.Calc;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface ICalcProvider
    {
        /// <summary>
        /// Runs the calcuator using the application input
        /// </summary>
        /// <param name="request">Used to identify opening a file by the supplied name. If not successful it will
        /// fall back to the current opened file.</param>
        /// <param name="globals">Returns several fields vital ot the filing but made available in an array of
        /// GlobalValue's. For a full list see "RequestGlobals"</param>
        /// <param name="plans">Every plan in the filing will have a runtime set, but this function will only 
        /// return plans (as an array of IPlanData's) that in the array PlanIDs sent to CalcFiling</param>
        /// <returns>Returns a structure contain the results of the run</returns>
        ICalcData RunCalc(IDataRequest request, IEnumerable<IGlobalValue> globals, IEnumerable<IPlanData> plans);
    }
}

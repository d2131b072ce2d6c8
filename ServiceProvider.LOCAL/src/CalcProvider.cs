/*
 * Runs a tax calculation for the request's tax type and year through CalcWrapper on a worker task.
 * It waits for the task up to the configured CalcTimeout and throws TimeoutException if the
 * calculation does not finish in time.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Calc;
using BRINEMEX.Infrastructure.Interfaces.Providers;

using System.Threading.Tasks;
using System.Threading;

namespace ServiceProvider.LOCAL
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(ICalcProvider))]
    public class CalcProvider : ICalcProvider
    {
        public ICalcData RunCalc(IDataRequest request, IEnumerable<IGlobalValue> globals, IEnumerable<IPlanData> plans)
        {
            ICalcData data = null;

            using (var cts = new CancellationTokenSource())
            {
                Task t = Task.Factory.StartNew(() => 
                {
                    data = CalcWrapperLibrary.CalcWrapper.RunCalc(request.TaxType, request.TaxYear, globals, plans);
                }, cts.Token);

                // Wait returns false on timeout. If the calculation threw instead, Wait rethrows
                // that exception wrapped in an AggregateException.
                if (!t.Wait(ConfigValues.Instance.CalcTimeout))
                {
                    cts.Cancel();
                    throw new System.TimeoutException();
                }
            }

            return data;            
        }
    }
}

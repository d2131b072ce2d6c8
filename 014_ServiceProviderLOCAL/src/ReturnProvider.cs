using System.Collections.Generic;
using System.ComponentModel.Composition;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Results;

using System.Threading.Tasks;
using System.Threading;

namespace ServiceProvider.LOCAL
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IReturnProvider))]
    public class ReturnProvider : IReturnProvider
    {
        /// <summary>
        /// 60000 ms is 60 seconds. This is fixed here, unlike the calculation timeout, which comes
        /// from ConfigValues.
        /// </summary>
        private const int timeout = 60000; // time in milliseconds for timeout

        public TaxReturn GetTaxReturn(IDataRequest request, byte[] printQueue, byte[] barCode, IEnumerable<int> pageIndexesFilter, IEnumerable<PdfOptions> pdfOptions)
        {
            TaxReturn taxReturnOutput = null;

            using (var cts = new CancellationTokenSource())
            {
                Task t = Task.Factory.StartNew(() =>
                {
                    taxReturnOutput = PdfWrapperLibrary.PdfWrapper.GetTaxReturn(printQueue, barCode, pageIndexesFilter, pdfOptions, request.TaxType, request.TaxYear, request.Language, null);
                }, cts.Token);

                // On timeout, cancelling does not stop PDF generation that is already running; it
                // only stops a task that has not yet started.
                if (!t.Wait(timeout))
                {
                    cts.Cancel();
                    throw new System.TimeoutException();
                }
            }

            return taxReturnOutput;
        }
    }
}

/*
 * Produces a rendered tax return, a PDF byte array or an expanded e-file buffer from PdfWrapper.
 * Each one runs on a worker task through Render and is abandoned with TimeoutException after 60
 * seconds.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Results;
using BRINEMEX.Infrastructure.Enums.Shared;
using BRINEMEX.Infrastructure.Interfaces.Modules;
using MelvaBex.CATax.TaxReturn;

using System.Threading.Tasks;
using System.Threading;

namespace ServiceProvider.LOCAL
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IReturnProvider))]
    public class ReturnProvider : IReturnProvider
    {
        /// <summary>
        /// 60000 ms is 60 seconds, shared by every rendering.
        /// </summary>
        private const int timeout = 60000; // time in milliseconds for timeout

        /// <summary>
        /// The three renderings are PdfWrapper's, each under the same timeout.
        /// </summary>
        public ITaxReturn RenderReturn(IDataRequest request, IReturnData data, IEnumerable<ReturnOptions> options)
            => Render(() => PdfWrapper.GetTaxReturn(request, data, options));

        public byte[] RenderPDF(IDataRequest request, IReturnData data, IEnumerable<ReturnOptions> options, IEnumerable<int> filter)
            => Render(() => PdfWrapper.GetPDF(request, data, options, filter));

        public string ExpandBuffer(IDataRequest request, IReturnData data, BufferType efileBuffer, IEnumerable<ReturnOptions> options)
            => Render(() => PdfWrapper.ExpandBuffer(request, data, efileBuffer, options));

        /// <summary>
        /// Returns whatever the delegate produced. taxReturnOutput starts as default(T), which is
        /// null for all three result types.
        /// </summary>
        private static T Render<T>(System.Func<T> render)
        {
            T taxReturnOutput = default(T);

            using (var cts = new CancellationTokenSource())
            {
                Task t = Task.Factory.StartNew(() =>
                {
                    taxReturnOutput = render();
                }, cts.Token);

                // A false return means the time ran out. If the renderer threw instead, Wait
                // rethrows the exception inside an AggregateException. cts.Cancel only affects a
                // task that has not yet started, since the delegate itself reads no token.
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

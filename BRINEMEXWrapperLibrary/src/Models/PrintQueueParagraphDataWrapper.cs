using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using Modules.TX.Map.EFILE.Infrastructure;
using BRINEMEXWrapperLibrary.Infrastructure;
using IPrintQueueParagraphData = Modules.TX.Map.EFILE.Infrastructure.IPrintQueueParagraphData;

namespace BRINEMEXWrapperLibrary.Models
{
    /// <summary>
    /// Provides a reliable interface that adapts the managed TaxCloud printed queue's 
    /// <see cref="GetParagraphData"/> to a COM interface 
    /// </summary>
    public sealed class PrintQueueParagraphDataWrapper : IPrintQueueParagraphData
    {
        private readonly IPrintQueueParagraphDataImpl _Impl;
        private readonly ConcurrentDictionary<Tuple<int, int, int>, string> _ParagraphDataCache =
            new ConcurrentDictionary<Tuple<int, int, int>, string>();

        /// <summary>
        /// Instantiates this instance with an IPrintQueueParagraphDataImpl instance
        /// </summary>
        /// <param name="impl">The implementation</param>
        public PrintQueueParagraphDataWrapper(IPrintQueueParagraphDataImpl impl)
        {
            _Impl = impl;
        }

        #region IPrintQueueParagraphData Members

        /// <summary>
        /// Implement IPrintQueueParagraphData.GetParagraphData through IPrintQueueParagraphDataImpl.GetParagraphData, 
        /// caching each result and tracing any exception
        /// </summary>
        /// <param name="iParaSource"></param>
        /// <param name="iParaIndex"></param>
        /// <param name="iParaInstance"></param>
        /// <returns></returns>
        public string GetParagraphData(int iParaSource, int iParaIndex, int iParaInstance)
        {
            string result = null;
            if(_Impl != null)
            {
                try
                {
                    var key = Tuple.Create(iParaSource, iParaIndex, iParaInstance);
                    // Concurrent misses for the same key may call the implementation more than
                    // once, but only one result is kept. A null result is cached as well.
                    result = _ParagraphDataCache.GetOrAdd(key, k =>
                    {
                        return _Impl.GetParagraphData(k.Item1, k.Item2, k.Item3);
                    });
                }
                catch(Exception ex)
                {
                    Trace.WriteLine(ex);
                }
            }

            return result;
        }

        #endregion
    }
}

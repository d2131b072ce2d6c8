/*
 * Converts raw print queue bytes, or PrintQueueData, into xReturnData through PrintQueuePort,
 * using the conversion context's tax type. For PrintQueueData, its Data member is passed on to the
 * matching Convert overload. In each case the destination argument is replaced rather than filled
 * in.
 */
using System;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Calc;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Tools;
using Modules.TX.Map.EFILE.Extensions;
using Modules.TX.Map.EFILE.Models;

namespace Modules.TX.Map.EFILE.Converters
{
    public class PrintQueueConverter : IDataConverter<byte[], xReturnData>, IDataConverter<PrintQueueData, xReturnData>
    {
        #region Interface Members

        #region CanConvert Override
        /// <summary>
        /// Decides only from the declared converter interfaces through ImplementsConversion; the
        /// context plays no part.
        /// </summary>
        public bool CanConvert(Type sourceType, Type destinationType, IConversionContext context)
        {
            if (this.ImplementsConversion(sourceType, destinationType))
                return true;

            return false;
        }
        #endregion

        #region Convert Overrides
        public object Convert(Type sourceType, object source, Type destinationType, IConversionContext context)
        {
            //Check constraints
            if (CanConvert(sourceType, destinationType, context))
            {
                // Dispatches on the runtime type of the source; a null source or any other type
                // falls through and yields null.
                switch (source)
                {
                    case byte[] sourceData:
                        return Convert(sourceData, null, context);
                    case PrintQueueData sourceData:
                        return Convert(sourceData, null, context);
                }
            }

            return null;
        }

        /// <summary>
        /// The destination argument is not read; the result of PrintQueuePort.ConvertToCalcData
        /// replaces it.
        /// </summary>
        public xReturnData Convert(byte[] source, xReturnData destination, IConversionContext context)
        {
            destination = PrintQueuePort.ConvertToCalcData(source, context.GetTaxType(), true);
            return destination;
        }

        public xReturnData Convert(PrintQueueData source, xReturnData destination, IConversionContext context)
        {
	        destination = Convert(source.Data, destination, context);
            return destination;
        }
        #endregion
        #endregion
    }
}
